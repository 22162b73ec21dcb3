/*
 * Holds one contact's IDs, display name, phone number forms, email and a flag for whether the
 * contact is in WelvaFen.
 */
namespace WelvaFen.Logics.Contacts
{
    public class ContactModel
    {
        public int ID;
        public int PhotoID;
        public string DisplayName;
        public string NormalizedPhoneNumber;
        public string WhatsAppPhoneNumber;
        public string PhoneNumber;
        public string EmailAddress;
        public bool IsInWelvaFen;
    }
}
