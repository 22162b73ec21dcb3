/*
 * Pairs a property name with an integer Order position.
 */
namespace DataObjects.DataBaseObjects
{
    public class PropertiesDB
    {
        #region Properties
        public string Name { get; set; }
        public int Order { get; set; }
        #endregion Properties
    }

}
