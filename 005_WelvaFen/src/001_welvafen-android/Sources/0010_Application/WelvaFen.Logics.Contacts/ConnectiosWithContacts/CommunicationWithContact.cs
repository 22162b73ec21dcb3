using System;
using WelvaFen.DAL.Models;
using WelvaFen.Logics.Contacts;

namespace WelvaFen.Logics.ConnectionsWithContacts
{
    /// <summary>
    /// A call with a contact or a crunch, as the recents list and the contact details show it.
    /// </summary>
    public class CommunicationWithContact
    {
        public Contact contact;
        public DateTime timeOfConnection;
        public string connectionType;
    }

    /// <summary>
    /// A call of the call log, or a crunch shown as one.
    /// </summary>
    public class CommunicationWithContact_Call
    {
        public string PhoneNum { get; set; }
        public DateTime CallDateTime { get; set; }
        public string CallType { get; set; }
        public string CallDuration { get; set; }
    }

    /// <summary>
    /// A crunch of the crunches log with the contact it was given to or received from.
    /// </summary>
    public class CommunicationWithContact_Crunch
    {
        public Crunch Crunch { get; set; }
        public Contact Contact { get; set; }
    }
}
