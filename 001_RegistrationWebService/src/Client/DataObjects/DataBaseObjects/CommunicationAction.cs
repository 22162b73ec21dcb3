/*
 * CommunicationActionTypeDB lists five kinds of action, and CommunicationActionDB is a plain
 * record of one action with its order, icon, name and text.
 */
namespace DataObjects.DataBaseObjects
{
    public enum CommunicationActionTypeDB
    {
        Email,
        Sms,
        Navigation,
        Conversation,
        Link
    }

    public class CommunicationActionDB
    {
        #region Properties
        public int communicationid { get; set; }
        public int Order { get; set; }
        public string Icon { get; set; }
        public int AvailableId { get; set; }
        public string Name { get; set; }
        public string ActionText { get; set; }
        #endregion Properties
    }
}
