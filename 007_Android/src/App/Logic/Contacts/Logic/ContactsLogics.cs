using System.Collections.Generic;
using System.Linq;
using Android.Content;
using WelvaFen.DAL.Models;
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

        /// <summary>
        /// A user joined WelvaFen: the contacts of the address book with that number become WelvaFen contacts.
        /// </summary>
        /// <returns>Those contacts; null when the address book has none.</returns>
        public List<Contact> SetContactAsWelvaFen(Context context, string normalizedPhoneNumber, string deviceType)
        {
            Logger.i(TAG, "SetContactAsWelvaFen Started");
            List<Contact> contacts = AndroidContacts.GetContactsListByPhoneNumber(context, normalizedPhoneNumber);
            if (contacts.IsNullOrEmpty())
            {
                Logger.i(TAG, "SetContactAsWelvaFen Finished - not in the address book");
                return null;
            }
            WelvaFenDB_WelvaFenContacts.SaveWelvafenContacts(contacts.Select(c => new WelvaFenContact
            {
                LookupKey = c.LookupKey, Number = c.PhoneNumber, NormalizedNumber = normalizedPhoneNumber, DeviceType = deviceType
            }).ToList());
            Logger.i(TAG, "SetContactAsWelvaFen Finished");
            return contacts;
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
