/*
 * Reads contacts and phone rows from the Android contacts provider in simple forms for building or
 * refreshing local data. GetContactsWhoHavePhones builds a dictionary from contact _id to basic
 * details, and FillContactsWithPhoneNumbers then takes that same dictionary, appends each phone
 * row's number to its contact and returns matching Phone records, so it must be called after it.
 * GetPhonesFromDevice lists every phone row without a dictionary. GetContactByLookupKey resolves a
 * possibly outdated lookup key to the current contact.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using WelvaFen.DAL.Models;
using WelvaFen.Helpers;

namespace WelvaFen.Logics.Contacts
{
    public class AndroidContacts_SyncProcess
    {
        private static string TAG = "AndroidContacts_SyncProcess";

        /// <summary>
        /// Maps each contact _id that has a phone number to its lookup key, name, contact count and
        /// starred flag. Ids are unique in the Contacts table; if Add ever hit a duplicate it would
        /// throw, and the catch would return the rows read so far.
        /// </summary>
        public static Dictionary<int, BasicContactDetails> GetContactsWhoHavePhones(Context context)
        {
            Logger.i(TAG, "GetContactsWhoHavePhones Started");
            string[] columns =
            {
                ContactsContract.Contacts.InterfaceConsts.Id,
                ContactsContract.ContactsColumns.LookupKey,
                ContactsContract.Contacts.InterfaceConsts.DisplayName,
                ContactsContract.Contacts.InterfaceConsts.TimesContacted,
                ContactsContract.Contacts.InterfaceConsts.Starred
            };
            string strSelect = "HAS_PHONE_NUMBER = 1";
            string[] strSelectArgs = null;
            string orderBy = null;
            ICursor cursor = context.ContentResolver.Query(ContactsContract.Contacts.ContentUri, columns, strSelect, strSelectArgs, orderBy);
            var result = new Dictionary<int, BasicContactDetails>();
            try
            {
                while (cursor != null && cursor.MoveToNext())
                {
                    BasicContactDetails contact = new BasicContactDetails();
                    contact.Id = cursor.GetInt(0);
                    contact.LookupKey = cursor.GetString(1);
                    contact.DisplayName = cursor.GetString(2);
                    contact.TimesContacted = cursor.GetInt(3);
                    var starred = cursor.GetInt(4);
                    contact.Starred = starred != 0;
                    result.Add(contact.Id, contact);
                }
            }
            catch (System.Exception e)
            {
                Logger.e(TAG, "GetContactsWhoHavePhones Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }

            Logger.i(TAG, "GetContactsWhoHavePhones Finished");
            return result;
        }

        /// <summary>
        /// Walks all phone rows and attaches each number to its owner in dic, which this call
        /// changes in place. It returns a Phone record, with the owner's lookup key, for each
        /// number attached.
        /// </summary>
        public static List<Phone> FillContactsWithPhoneNumbers(Context context, Dictionary<int, BasicContactDetails> dic)
        {
            Logger.i(TAG, "FillContactsWithPhoneNumbers Started");
            Android.Net.Uri uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
            string[] projection = new string[] { ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Id, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data4   };
            ICursor cursor = context.ContentResolver.Query(uri, projection, null, null, null);
            var result = new List<Phone>();
            try
            {
                if (cursor != null)
                {
                    while (cursor.MoveToNext())
                    {
                        int contactId = cursor.GetInt(1);
                        // GetInt returns 0 for a null contact_id, so such rows are skipped, as are
                        // rows whose contact is not in dic, e.g. one added after dic was built.
                        if (contactId != 0)
                        {
                            if (dic.ContainsKey(contactId))
                            {
                                // PhoneNumbers starts as null on details built by
                                // GetContactsWhoHavePhones, so the list is created on the first
                                // number.
                                if (dic[contactId].PhoneNumbers == null)
                                {
                                    dic[contactId].PhoneNumbers = new List<string>();
                                }
                                // Raw Data1 text is stored, not the normalized form, so a contact
                                // with "+1 555 1234" keeps that exact string.
                                dic[contactId].PhoneNumbers.Add(cursor.GetString(2));
                                result.Add(new Phone { Id = cursor.GetInt(0), Number = cursor.GetString(2), ContactLookupKey = dic[contactId].LookupKey });
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.e(TAG, "FillContactsWithPhoneNumbers Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            Logger.i(TAG, "FillContactsWithPhoneNumbers Finished");
            return result;
        }

        /// <summary>
        /// Lists every phone row on the device, ordered by its _id, with its owner's id, lookup key
        /// and raw number. Data4 is not copied into the result.
        /// </summary>
        public static List<Phone> GetPhonesFromDevice(Context context)
        {
            Logger.i(TAG, "GetPhonesFromDevice Started");
            Android.Net.Uri uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
            string[] projection = new string[] { ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Id, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId, ContactsContract.ContactsColumns.LookupKey, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data4 };
            ICursor cursor = context.ContentResolver.Query(uri, projection, null, null, "_id");
            var result = new List<Phone>();
            try
            {
                if (cursor != null)
                {
                    while (cursor.MoveToNext())
                    {
                        result.Add(new Phone { Id = cursor.GetInt(0), ContactId = cursor.GetInt(1), Number = cursor.GetString(3), ContactLookupKey = cursor.GetString(2) });
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.e(TAG, "GetPhonesFromDevice Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            Logger.i(TAG, "GetPhonesFromDevice Finished");
            return result;
        }

        /// <summary>
        /// Queries through Contacts.ContentLookupUri, which lets the provider find a contact even
        /// when the stored lookup key is out of date. It returns the current lookup key in
        /// contact.LookupKey, which UpdateWelvaFenContactsLookups stores. It returns null when no
        /// contact with a phone matches; phone numbers are not filled in.
        /// </summary>
        public static Contact GetContactByLookupKey(Context context, string lookupKey)
        {
            Logger.i(TAG, "GetContactByLookupKey Started");
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(ContactsContract.Contacts.ContentLookupUri, lookupKey);
            string[] columns = new string[] { ContactsContract.Contacts.InterfaceConsts.Id, ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.Contacts.InterfaceConsts.PhotoId, ContactsContract.Contacts.InterfaceConsts.PhoneticName, ContactsContract.ContactsColumns.LookupKey };
            // Restricts the result to contacts that still have a phone number, so a contact whose
            // numbers were all removed resolves to null.
            string strSelect = "HAS_PHONE_NUMBER = 1";
            string[] strSelectArgs = null;
            string orderBy = ContactsContract.Contacts.InterfaceConsts.DisplayName;
            ICursor cursor = context.ContentResolver.Query(uri, columns, strSelect, strSelectArgs, orderBy);
            Contact contact = null;
            try
            {
                if (cursor != null && cursor.MoveToFirst())
                {
                    contact = new Contact();
                    contact.Id = cursor.GetInt(0);
                    contact.DisplayName = cursor.GetString(1);
                    contact.PhotoId = cursor.GetInt(2);
                    contact.PhoneticName = cursor.GetString(3);
                    // Read from the row, so this is the current key and may differ from the
                    // lookupKey that was passed in.
                    contact.LookupKey = cursor.GetString(4);    
                }
            }
            catch (Exception e)
            {
                Logger.e(TAG, "GetContactByLookupKey Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            Logger.i(TAG, "GetContactByLookupKey Finished");
            return contact;
        }
    }
}
