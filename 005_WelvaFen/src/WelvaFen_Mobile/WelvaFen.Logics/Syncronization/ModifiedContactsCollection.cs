/*
 * Groups phone numbers into per-contact details keyed by contact lookup key. AddContact opens an
 * entry or appends to one, while AddPhone appends or parks the phone by contact id, so phones seen
 * before their contact are merged in later. Parked phones whose contact never arrives are not
 * returned.
 */
namespace WelvaFen.Logics.Syncronization
{
    using WelvaFen.DAL.Models;
    using WelvaFen.Logics.Contacts;

    using System.Collections.Generic;
    using System.Linq;

    using WelvaFen.Helpers;

    internal class ModifiedContactsCollection
    {
        /// <summary>
        /// Returns the live dictionary, so later Add calls stay visible to the caller.
        /// </summary>
        public Dictionary<string, BasicContactDetails> GetCollection()
        {
            return this._modifiedContacts;
        }

        private Dictionary<string, BasicContactDetails> _modifiedContacts = new Dictionary<string, BasicContactDetails>();

        /// <summary>
        /// Holds phones that arrive before their contact has an entry, until AddContact takes them.
        /// </summary>
        private Dictionary<int, List<Phone>> _contactIdsAndPhones = new Dictionary<int, List<Phone>>();

        public void AddContact(Phone phone)
        {
            if (this._modifiedContacts.ContainsKey(phone.ContactLookupKey))
            {
                this._modifiedContacts[phone.ContactLookupKey].PhoneNumbers.Add(phone.Number);
            }
            else
            {
                List<string> savedPhones;

                var currentContactPhoneNumbers = new List<string> { phone.Number };

                savedPhones = currentContactPhoneNumbers;

                if (this._contactIdsAndPhones.ContainsKey(phone.ContactId))
                {
                    // Parked numbers follow the new number, duplicates kept: parked 111 then new
                    // 222 gives [222, 111].
                    savedPhones.AddRange(this._contactIdsAndPhones[phone.ContactId].Select(savedPhone => savedPhone.Number));
                    this._contactIdsAndPhones.Remove(phone.ContactId);
                }

                var details = new BasicContactDetails { Id = phone.ContactId, PhoneNumbers = savedPhones };

                this._modifiedContacts.Add(phone.ContactLookupKey, details);
            }
        }

        public void AddPhone(Phone phone)
        {
            if (this._modifiedContacts.ContainsKey(phone.ContactLookupKey))
            {
                this._modifiedContacts[phone.ContactLookupKey].PhoneNumbers.Add(phone.Number);
            }
            else
            {
                // Parks the phone under its ContactId through an Add extension from the helpers.
                this._contactIdsAndPhones.Add(x => x.ContactId, phone);
            }
        }
    }
}
