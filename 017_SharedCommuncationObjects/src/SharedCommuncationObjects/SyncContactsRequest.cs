/*
 * Contact sync upload holding the user's number, a region and the contacts. Each contact has an
 * id, an array of raw numbers, a display name, a contact count and a starred flag. Favourites and
 * recents travel as plain number lists.
 */
using System.Collections.Generic;

namespace SharedCommuncationObjects
{
    public class SyncContactsRequest
    {
        public string UserPhoneNumber { get; set; }
        public string Region { get; set; }
        public List<ContactWithOriginalNumbers> Contacts { get; set; }
        public List<string> FavoritesList { get; set; }
        public List<string> RecentsList { get; set; }
    }

    public class ContactWithOriginalNumbers
    {
        public int ID { get; set; }
        public string[] Numbers { get; set; }
        public string DisplayName { get; set; }
        public int TimesContacted { get; set; }
        public bool Starred { get; set; }
    }
}
