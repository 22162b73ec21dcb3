#region Uses

using System.Collections.Generic;
using Android.Database;
using Android.Provider;
using WelvaFen.DAL.Models;
using WelvaFen.Helpers;

#endregion

namespace WelvaFen.Logics.Contacts
{
    public static class ContactExtensionMethods
    {
        #region Consts

        static string TAG = "ContactExtensionMethods";

        #endregion

        #region Basic Methods

        public static WelvaFenContact ToWelvaFenContact(this Contact contact)
        {
            Logger.i(TAG, "ToWelvaFenContact Started");

            if (contact == null)
            {
                Logger.i(TAG, "ToWelvaFenContact Finished - no contact");
                return null;
            }

            WelvaFenContact welvaFenContact = new WelvaFenContact
            {
                Id = contact.WelvaFenContactID,
                LookupKey = contact.LookupKey,
                Availability = contact.Availability,
                AvailabilityUpdateDate = contact.AvailabilityUpdateDate,
                BatteryMode = contact.BatteryMode,
                ChargingMode = contact.ChargingMode,
                ConversationMode = contact.ConversationMode,
                InternetMode = contact.InternetMode,
                IsCrunchedByMe = contact.CrunchedState == ContactCrunchStatus.Crunched,
                LastViewedByMe = contact.LastViewedByMe,
                NormalizedNumber = contact.NormalizedPhoneNum,
                Number = contact.PhoneNumber,
                PhoneRingerMode = contact.PhoneRingerMode,
                ShutPhone = contact.ShutPhone,
                IsNotAvailable = contact.IsNotAvailable,
                TextState = contact.TextState,
                TextStateUpdateDate = contact.TextStateUpdateDate,
                TimeZone = contact.TimeZone,
                DeviceType = contact.DeviceType,
                LastUpdated = contact.LastUpdate
            };

            Logger.i(TAG, "ToWelvaFenContact Finished");
            return welvaFenContact;
        }
        public static Contact ToContact(this WelvaFenContact welvaFenContact, Contact contact)
        {
            Logger.i(TAG, "ToContact Started");

            if (welvaFenContact == null)
            {
                Logger.i(TAG, "ToContact Finished - no contact");
                return null;
            }

            contact.WelvaFenContactID = welvaFenContact.Id;
            contact.LookupKey = welvaFenContact.LookupKey;
            contact.IsInWelvaFen = true;
            contact.Availability = welvaFenContact.Availability;
            contact.AvailabilityUpdateDate = welvaFenContact.AvailabilityUpdateDate;
            contact.BatteryMode = welvaFenContact.BatteryMode;
            contact.ChargingMode = welvaFenContact.ChargingMode;
            contact.ConversationMode = welvaFenContact.ConversationMode;
            contact.InternetMode = welvaFenContact.InternetMode;
            contact.CrunchedState = welvaFenContact.IsCrunchedByMe ? ContactCrunchStatus.Crunched : ContactCrunchStatus.Uncrunched;
            contact.LastViewedByMe = welvaFenContact.LastViewedByMe;
            contact.NormalizedPhoneNum = welvaFenContact.NormalizedNumber;
            contact.PhoneNumber = welvaFenContact.Number;
            contact.PhoneRingerMode = welvaFenContact.PhoneRingerMode;
            contact.ShutPhone = welvaFenContact.ShutPhone;
            contact.IsNotAvailable = welvaFenContact.IsNotAvailable;
            contact.TextState = welvaFenContact.TextState;
            contact.TextStateUpdateDate = welvaFenContact.TextStateUpdateDate;
            contact.LastUpdate = welvaFenContact.LastUpdated;
            contact.TimeZone = welvaFenContact.TimeZone;
            contact.DeviceType = welvaFenContact.DeviceType;

            Logger.i(TAG, "ToContact Finished");
            return contact;
        }

        #endregion

        #region Extra Methods

        public static void AddIfNotExist(this List<Contact> contactsList, Contact contact)
        {
            Logger.i(TAG, "AddIfNotExist Started");

            if (contactsList.IsNullOrEmpty() || contact == null)
            {
                Logger.i(TAG, "AddIfNotExist Finished - no contacts list, or no contact");
                return;
            }

            int i = -1;
            while ((i + 1 < contactsList.Count) && contactsList[i + 1].DisplayName.CompareTo(contact.DisplayName) < 0)
                i++;

            if (i + 1 == contactsList.Count)
                contactsList.Add(contact);
            else if (!contactsList[i + 1].LookupKey.Equals(contact.LookupKey))
                contactsList.Insert(i + 1, contact);

            Logger.i(TAG, "AddIfNotExist Finished");
        }

        public static void Remove<T>(this Dictionary<T, BasicContactDetails> keyValueDictionary, IEnumerable<T> deleteIds)
        {
            Logger.i(TAG, "Remove Started");

            if (deleteIds == null)
            {
                Logger.i(TAG, "Remove Finished - no IDs to delete");
                return;
            }

            foreach (T id in deleteIds)
                keyValueDictionary.Remove(id);

            Logger.i(TAG, "Remove Finished");
        }

        public static List<Contact> FindWelvaFenContactByNormalizedPhone(this List<Contact> contactsList, string normalizedPhone)
        {
            Logger.i(TAG, "FindWelvaFenContactByNormalizedPhone Called");

            return contactsList.FindAll(c => c != null && c.NormalizedPhoneNum == normalizedPhone && c.IsInWelvaFen);
        }

        #endregion
    }
}
