using Android.Content;
using WelvaFen.DAL;
using WelvaFen.Helpers;

namespace WelvaFen.Logics.Contacts
{
    /// <summary>
    /// The contacts of the address book with what WelvaFen knows of them.
    /// </summary>
    public class ContactsLogics
    {
        private const string TAG = "ContactsLogics";

        private static ContactsLogics s_Instance;

        public static ContactsLogics GetInstance()
        {
            return s_Instance ?? (s_Instance = new ContactsLogics());
        }

        /// <summary>The contact of the address book with that number (or a contact made of the number), with its WelvaFen state.</summary>
        public Contact GetContactByPhoneNumber(Context context, string phoneNumber)
        {
            Logger.i(TAG, "GetContactByPhoneNumber Started");
            Contact contact = AndroidContacts.GetContactByPhoneNumber(context, phoneNumber);
            FillContactWithWelvaFenProperties(contact);
            Logger.i(TAG, "GetContactByPhoneNumber Finished");
            return contact;
        }

        public static void FillContactWithWelvaFenProperties(Contact contact)
        {
            var welvaFenContact = WelvaFenDB_WelvaFenContacts.GetWelvaFenContactByNormalizedPhoneNumber(contact.NormalizedPhoneNum);
            if (welvaFenContact != null)
            {
                welvaFenContact.ToContact(contact);
            }
        }
    }
}
