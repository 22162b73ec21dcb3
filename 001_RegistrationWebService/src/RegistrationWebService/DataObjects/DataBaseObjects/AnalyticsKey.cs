/*
 * Associates a phone number string with a long Key value under an integer Id.
 */
namespace DataObjects.DataBaseObjects
{
    public class AnalyticsKey
    {
        #region ctr

        #endregion ctr
        #region Fields
        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public long Key { get; set; }
        #endregion Fields
    }
}
