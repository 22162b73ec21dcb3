using System.Collections.Generic;

namespace WelvaFen.Logics.Contacts
{
    public class BasicContactDetails
    {
        public int Id { get; set; }
        public string LookupKey { get; set; }

        public List<string> PhoneNumbers { get; set; }
        public string DisplayName { get; set; }

        public int TimesContacted { get; set; }
        public bool Starred { get; set; }
        public BasicContactDetails()
        {
            PhoneNumbers = new List<string>();
        }
    }
}
