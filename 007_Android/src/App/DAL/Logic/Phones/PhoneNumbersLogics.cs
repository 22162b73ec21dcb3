/*
 * Keeps a static in-memory cache of Phone records keyed by phone number, loaded from
 * WelvaFenDB_Phones, and answers whether a given number is a mobile number. Readers call
 * ReloadAllPhones_IfNeeded first. It loads from the database whenever the cache is null or empty,
 * and it always leaves a non-null dictionary behind. UpdatePhoneNumbers writes to the database and
 * then to the cache. SaveIsMobileByNumber touches only the cache. AddPhoneNumbers replaces the
 * whole cache with the dictionary the database layer builds. The dictionary is a single static
 * field shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelvaFen.DAL;
using WelvaFen.Helpers;
using Android.Text;
using WelvaFen.DAL.Models;

namespace WelvaFen.Logics.Contacts
{
    public class PhoneNumbersLogics
    {
        const string TAG = "PhoneNumbersLogics";

        /// <summary>
        /// Null until the first load. ReloadAllPhones_IfNeeded and AddPhoneNumbers replace it as a
        /// whole object, and the other methods change its entries in place.
        /// </summary>
        static Dictionary<string, Phone> m_MobileNumbersDictionary;

        public static List<Phone> GetAllPhonesFromHashList()
        {
            Logger.i(TAG, "GetAllPhonesFromHashList Started");
            ReloadAllPhones_IfNeeded();

            // ToList builds a new list, so callers can change the returned list without touching
            // the cache, but the Phone objects in it are the cached ones.
            List<Phone> phonesFromHashList = m_MobileNumbersDictionary.Values.ToList<Phone>();

            Logger.i(TAG, "GetAllPhonesFromHashList Finished");
            return phonesFromHashList;
        }

        public static void ReloadAllPhones_Force()
        {
            Logger.i(TAG, "ReloadAllPhones_Force Started");

            // Setting the field to null makes the next ReloadAllPhones_IfNeeded call go back to
            // the database even if entries were cached.
            if (m_MobileNumbersDictionary != null)
            {
                m_MobileNumbersDictionary.Clear();
                m_MobileNumbersDictionary = null;
            }

            ReloadAllPhones_IfNeeded();

            Logger.i(TAG, "ReloadAllPhones_Force Finished");
        }

        internal static void ReloadAllPhones_IfNeeded()
        {
            Logger.i(TAG, "ReloadAllPhones_IfNeeded Started");

            // An empty cache is treated like a missing one, so after DeleteAll clears it, the next
            // read queries the database again.
            if (m_MobileNumbersDictionary == null || m_MobileNumbersDictionary.Count == 0)
            {
                m_MobileNumbersDictionary = WelvaFenDB_Phones.GetAllPhoneNumbersDicByNumber();
            }

            // The database call may hand back null, and this step keeps the field non-null for the
            // callers that use it right after this method.
            if (m_MobileNumbersDictionary == null)
            {
                m_MobileNumbersDictionary = new Dictionary<string, Phone>();
            }

            Logger.i(TAG, "ReloadAllPhones_IfNeeded Finished");
        }
        
        public static void DeleteAll()
        {
            Logger.i(TAG, "DeleteAll Started");
            WelvaFenDB_Phones.DeleteAllPhones();

            // Only the entries are cleared and the instance is kept; the zero count is what
            // triggers a reload later.
            if (m_MobileNumbersDictionary != null)
            {
                m_MobileNumbersDictionary.Clear();
            }
            Logger.i(TAG, "DeleteAll Finished");
        }


        public static void SaveIsMobileByNumber(Phone phone)
        {
            Logger.i(TAG, "SaveIsMobileByNumber Started");

            // Remove followed by Add replaces any entry with the same number, and Remove on a
            // missing key just returns false. Only the cache changes here, not the database, and
            // phone.Number must not be null because it is used as a dictionary key.
            ReloadAllPhones_IfNeeded();

            m_MobileNumbersDictionary.Remove(phone.Number);

            Phone existingPhone = m_MobileNumbersDictionary.Values.Where(s => s.Number == phone.Number).FirstOrDefault();
            m_MobileNumbersDictionary.Add(phone.Number, phone);

            Logger.i(TAG, "SaveIsMobileByNumber Finished");
        }

        public static void UpdatePhoneNumbers(List<Phone> phonesList)
        {
            Logger.i(TAG, "UpdatePhoneNumbers Started");

            // When the cache is null or empty, AddPhoneNumbers stores the list and rebuilds the
            // cache from the database result. The same list is still passed to UpdatePhoneNumbers
            // on the next line.
            if (m_MobileNumbersDictionary == null || m_MobileNumbersDictionary.Count == 0)
            {
                AddPhoneNumbers(phonesList); 
            }

            WelvaFenDB_Phones.UpdatePhoneNumbers(phonesList);
            

            // If any Remove or Add throws, for example on a null number, the error is logged and
            // reported through Raygun, and the phones after it in the list are not cached.
            try
            {
                foreach (Phone phone in phonesList)
                {
                    m_MobileNumbersDictionary.Remove(phone.Number);
                    m_MobileNumbersDictionary.Add(phone.Number, phone);
                }
            }
            catch (Exception ex)
            {
                Logger.e2(TAG, "UpdatePhoneNumbers Failed " + ex);
                Raygun.SendHandledException(ex);
            }

            Logger.i(TAG, "UpdatePhoneNumbers Finished");
        }

        public static bool GetIsMobile(string number)
        {
            Logger.i(TAG, "GetIsMobile Started");

            ReloadAllPhones_IfNeeded();

            if (TextUtils.IsEmpty(number))
            {
                Logger.i(TAG, "GetIsMobile Finished - no number");
                return false;
            }

            // The search runs over key/value pairs. When no key matches, FirstOrDefault gives a
            // default pair whose Value is null, so an unknown number returns false below.
            Phone phone = m_MobileNumbersDictionary.Where(s => s.Key == number).FirstOrDefault().Value;

            if (phone == null)
            {
                Logger.i(TAG, "GetIsMobile Finished - no phone");
                return false;
            }

            int isMobile = phone.IsMobile ? 1 : 0;
            Logger.i(TAG, "GetIsMobile Finished");
            return (isMobile != 0);
        }

        public static void AddPhoneNumbers(List<Phone> phones)
        {
            Logger.i(TAG, "AddPhoneNumbers Started");
            // Whatever was in the cache before is dropped and replaced by the dictionary built
            // from this add.
            m_MobileNumbersDictionary = WelvaFenDB_Phones.AddPhoneNumbersAndBuildDictionaryByNumber(phones);
            Logger.i(TAG, "AddPhoneNumbers Finished");
        }
    }
}
