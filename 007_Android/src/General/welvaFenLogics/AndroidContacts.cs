/*
 * Reads the Android contacts provider through ContentResolver queries and turns the rows into
 * Contact objects. It supports single lookups by phone number, id or lookup key, a partial-number
 * search, and whole-book listings that are either keyed by lookup key or reduced to one entry per
 * normalized number. Most methods follow the same pattern: build a projection, run the query, read
 * the columns by position in projection order, and close the cursor in finally. Exceptions raised
 * while reading rows are logged, sent to Raygun and swallowed, so callers get whatever was built
 * before the failure. GetContactByLookupKey and GetContactById end by calling
 * GetContactsPhoneNumberByLookupKey to pick a number for the contact.
 * UpdateWelvaFenContactsLookups compares the app's stored contacts with the device's current
 * lookup keys and re-resolves the missing ones through AndroidContacts_SyncProcess.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using Android.Text;
using WelvaFen.DAL;
using WelvaFen.DAL.Models;
using WelvaFen.Helpers;

namespace WelvaFen.Logics.Contacts
{
    /// <summary>
    /// Static helpers with no per-instance state; each call opens its own cursor and closes it
    /// before returning.
    /// </summary>
    public class AndroidContacts
    {
        /// <summary>
        /// Tag passed to Logger for every message written by this class.
        /// </summary>
        private static string TAG = "AndroidContacts";

        /// <summary>
        /// Returns the first PhoneLookup match for the number. If nothing matches, it returns a
        /// placeholder whose name, number and normalized number are all the input. If the provider
        /// returns no cursor, it returns a blank Contact, so callers never receive null.
        /// </summary>
        public static Contact GetContactByPhoneNumber(Context context, string phoneNumber)
        {
            Logger.i(TAG, "GetContactByPhoneNumber Started, for phoneNumber = " + phoneNumber);
            // PhoneLookup takes the number as a URI path segment, so it is encoded first;
            // characters such as '+' or '#' would otherwise change the meaning of the path.
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(ContactsContract.PhoneLookup.ContentFilterUri, Android.Net.Uri.Encode(phoneNumber));
            string[] columns = new string[] { BaseColumns.Id, ContactsContract.PhoneLookup.InterfaceConsts.DisplayName, ContactsContract.PhoneLookup.InterfaceConsts.PhotoId, ContactsContract.PhoneLookup.InterfaceConsts.NormalizedNumber, ContactsContract.PhoneLookup.InterfaceConsts.Number, ContactsContract.PhoneLookup.InterfaceConsts.Starred, ContactsContract.PhoneLookup.InterfaceConsts.TimesContacted, ContactsContract.PhoneLookup.InterfaceConsts.LastTimeContacted};
            // Default result, returned untouched when Query yields a null cursor.
            Contact result = new Contact();
            ICursor cursor = context.ContentResolver.Query(uri, columns, null, null, null);
            if (cursor != null)
            {
                try
                {
                    if (cursor.MoveToFirst())
                    {
                        // Indexes 0 to 7 follow the order of the columns array above; reordering
                        // that array means changing every index here.
                        result.Id = cursor.GetInt(0);
                        result.DisplayName = cursor.GetString(1);
                        result.PhotoId = cursor.GetInt(2);
                        result.NormalizedPhoneNum = cursor.GetString(3);
                        // Some contacts have no stored normalized number, so the number the caller
                        // searched with is used in its place.
                        if (result.NormalizedPhoneNum.IsNullOrEmpty())
                        {
                            result.NormalizedPhoneNum = phoneNumber;
                        }
                        result.PhoneNumber = cursor.GetString(4);
                        int starred = cursor.GetInt(5);
                        result.Starred = (starred != 0);
                        result.TimesContacted = cursor.GetInt(6);
                        // The provider stores LastTimeContacted in milliseconds since the epoch;
                        // dividing by 1000 gives seconds, e.g. 1700000000123 becomes 1700000000.
                        result.LastTimeContacted = cursor.GetLong(7) / 1000;
                    }
                    else
                    {
                        // No matching row: the raw number doubles as the display name so the
                        // caller still has something to show.
                        result = new Contact { DisplayName = phoneNumber, PhoneNumber = phoneNumber, NormalizedPhoneNum = phoneNumber};
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure part-way through leaves result partly filled, and that partial
                    // contact is still returned below.
                    Logger.e(TAG, "GetContactByPhoneNumber Failed", ex);
                    Raygun.SendHandledException(ex);
                }
                finally
                {
                    if (cursor != null)
                    {
                        cursor.Close();
                    }
                }
            }
            Logger.i(TAG, "GetContactByPhoneNumber Finished");
            return result;
        }

        /// <summary>
        /// Lists every distinct contact that PhoneLookup matches for the number. Each contact
        /// appears once even if several of its rows match, and the list is empty when there is no
        /// cursor or no match.
        /// </summary>
        public static List<Contact> GetContactsListByPhoneNumber(Context context, string phoneNumber)
        {
            Logger.i(TAG, "GetContactsListByPhoneNumber Started, for phoneNumber = " + phoneNumber);
            // Encoded for the same reason as in GetContactByPhoneNumber: the number becomes a path
            // segment.
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(ContactsContract.PhoneLookup.ContentFilterUri, Android.Net.Uri.Encode(phoneNumber));
            string[] columns = new string[] { ContactsContract.PhoneLookup.InterfaceConsts.Id, ContactsContract.PhoneLookup.InterfaceConsts.DisplayName, ContactsContract.PhoneLookup.InterfaceConsts.PhotoId, ContactsContract.ContactsColumns.LookupKey, ContactsContract.PhoneLookup.InterfaceConsts.Number, ContactsContract.PhoneLookup.InterfaceConsts.TimesContacted };
            ICursor cursor = context.ContentResolver.Query(uri, columns, null, null, null);
            var result = new List<Contact>();
            try
            {
                if (cursor != null)
                {
                    while (cursor.MoveToNext())
                    {
                        // Deduplicates by contact Id. The lambda reads cursor.GetInt(0) from the
                        // current row each time it runs, and Any scans the whole list, so the cost
                        // grows with the square of the number of matches. Index 0 and the
                        // GetColumnIndex reads below refer to the same column because Id comes
                        // first in the projection.
                        if (!result.Any(x => x.Id == cursor.GetInt(0)))
                        {
                            Contact contact = new Contact();
                            contact.Id = cursor.GetInt(cursor.GetColumnIndex(ContactsContract.PhoneLookup.InterfaceConsts.Id));
                            contact.DisplayName = cursor.GetString(cursor.GetColumnIndex(ContactsContract.PhoneLookup.InterfaceConsts.DisplayName));
                            contact.PhotoId = cursor.GetInt(cursor.GetColumnIndex(ContactsContract.PhoneLookup.InterfaceConsts.PhotoId));
                            // Taken from the searched number, not from the row, so every contact
                            // in the list carries the same normalized value.
                            contact.NormalizedPhoneNum = phoneNumber;
                            contact.PhoneNumber = cursor.GetString(cursor.GetColumnIndex(ContactsContract.PhoneLookup.InterfaceConsts.Number));
                            contact.LookupKey = cursor.GetString(cursor.GetColumnIndex(ContactsContract.ContactsColumns.LookupKey));
                            contact.TimesContacted = cursor.GetInt(cursor.GetColumnIndex(ContactsContract.PhoneLookup.InterfaceConsts.TimesContacted));
                            result.Add(contact);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.e(TAG, "GetContactByPhoneNumber Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            Logger.i(TAG, "GetContactByPhoneNumber Finished");
            return result;
        }

        /// <summary>
        /// Returns one Contact per phone row that the provider's Phone filter matches for the
        /// partial number. Rows are not deduplicated, so a contact with two matching numbers
        /// appears twice.
        /// </summary>
        public static List<Contact> GetContactsListByPartialPhoneNumber(Context context, string partialNumber)
        {
            Logger.i(TAG, "GetContactsListByPartialPhoneNumber Started");
            // Unlike the PhoneLookup queries, the partial number is appended without Uri.Encode.
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(ContactsContract.CommonDataKinds.Phone.ContentFilterUri, partialNumber);
            // In CommonDataKinds.Phone, Data1 holds the number as entered and Data4 the normalized
            // (E.164) number; the reads below use these positions.
            string[] columns = new string[] { ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.DisplayName, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.PhotoId, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data4};
            ICursor cursor = context.ContentResolver.Query(uri, columns, null, null, null);
            var result = new List<Contact>();
            try
            {
                if (cursor != null)
                {
                    while (cursor.MoveToNext())
                    {
                        Contact contact = new Contact();
                        contact.Id = cursor.GetInt(0);
                        contact.DisplayName = cursor.GetString(1);
                        contact.PhotoId = cursor.GetInt(2);
                        contact.PhoneNumber = cursor.GetString(3);
                        contact.NormalizedPhoneNum = cursor.GetString(4);
                        // A leading plus is stripped so the value compares with numbers stored
                        // without it, e.g. "+15551234" becomes "15551234".
                        if (!TextUtils.IsEmpty(contact.NormalizedPhoneNum))
                        {
                            contact.NormalizedPhoneNum = contact.NormalizedPhoneNum.Replace("+", string.Empty);
                        }
                        else
                        {
                            // With no normalized number, the raw entered number is used as is,
                            // with any formatting or plus sign still in it.
                            contact.NormalizedPhoneNum = contact.PhoneNumber;
                        }
                        result.Add(contact);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.e(TAG, "GetContactsListByPartialPhoneNumber Failed", ex);
                Raygun.SendHandledException(ex);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }

            Logger.i(TAG, "GetContactsListByPartialPhoneNumber Finished");
            return result;
        }

        /// <summary>
        /// Starts a background task and returns it without waiting. The task collects the lookup
        /// keys of all device contacts that have a phone. For each app-stored contact whose key is
        /// no longer among them, it asks the provider to resolve the old key, then writes any
        /// refreshed keys back in one update.
        /// </summary>
        public static Task UpdateWelvaFenContactsLookups(Context context)
        {
            return Task.Factory.StartNew(() =>
                {
                    Logger.i(TAG, "UpdateWelvaFenContactsLookups Started");
                    string[] projection =
                        {
                            "lookup"
                        };
                    // The selection is the bare column HAS_PHONE_NUMBER, which keeps only rows
                    // where that value is non-zero; "lookup" is the lookup-key column.
                    var cursor = context.ContentResolver.Query(ContactsContract.Contacts.ContentUri, projection, "HAS_PHONE_NUMBER", null, null);
                    var contactsLookups = new HashSet<string>();
                    try
                    {
                        // If reading stops on an exception, the set is incomplete, and stored
                        // contacts whose keys were not read yet will be re-resolved below even if
                        // they are unchanged.
                        while (cursor != null && cursor.MoveToNext())
                        {
                            contactsLookups.Add(cursor.GetString(0));
                        }
                    }
                    catch (System.Exception e)
                    {
                        Logger.e(TAG, "UpdateWelvaFenContactsLookups Failed", e);
                        Raygun.SendHandledException(e);
                    }
                    finally
                    {
                        if (cursor != null)
                        {
                            cursor.Close();
                        }
                    }
                    // The dictionary keys are compared against device lookup keys, so they are the
                    // stored lookup keys and the values are the stored WelvaFenContact rows.
                    var dic = WelvaFenDB_WelvaFenContacts.GetWelvaFenContactsAsDictionary();
                    var sqlDataNeedsToUpdate = new List<WelvaFenContact>();
                    foreach (var item in dic)
                    {
                        // Only stored keys that the device no longer reports are re-resolved;
                        // matching ones are left alone.
                        if (!contactsLookups.Contains(item.Key))
                        {
                            // This version queries through Contacts.ContentLookupUri, which lets
                            // the provider find a contact even after its lookup key has changed.
                            // It returns null when no contact with a phone is found, and such
                            // entries are skipped.
                            Contact contact = AndroidContacts_SyncProcess.GetContactByLookupKey(context, item.Key);
                            if (contact != null)
                            {
                                // The stored row is updated in memory before the batch write,
                                // which persists the new key.
                                item.Value.LookupKey = contact.LookupKey;
                                sqlDataNeedsToUpdate.Add(item.Value);
                            }
                        }
                    }
                    // Runs even when the list is empty, i.e. when every stored key was still
                    // present or could not be resolved.
                    WelvaFenDB_WelvaFenContacts.UpdateWelvaFenContacts(sqlDataNeedsToUpdate);
                    Logger.i(TAG, "UpdateWelvaFenContactsLookups Finished");
                });
        }
        
        /// <summary>
        /// Loads every contact that has a phone number from the Contacts table and keys the result
        /// by lookup key. No phone numbers are filled in here.
        /// </summary>
        public static Dictionary<string, Contact> GetAllContactsWithLookupKeys(Context context)
        {
            Logger.i(TAG, "GetAllContactsWithLookupKeys Started");
            string[] columns = new string[] { BaseColumns.Id, ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.Contacts.InterfaceConsts.PhotoId, ContactsContract.Contacts.InterfaceConsts.PhoneticName, ContactsContract.ContactsColumns.LookupKey, ContactsContract.Contacts.InterfaceConsts.Starred, ContactsContract.Contacts.InterfaceConsts.TimesContacted, ContactsContract.Contacts.InterfaceConsts.LastTimeContacted };
            string strSelect = "HAS_PHONE_NUMBER = 1";
            string[] strSelectArgs = null;
            // COLLATE NOCASE makes the query sort by display name case-insensitively, so "alice"
            // and "Alice" sort together.
            string orderBy = ContactsContract.Contacts.InterfaceConsts.DisplayName + " COLLATE NOCASE";
            ICursor cursor = context.ContentResolver.Query(ContactsContract.Contacts.ContentUri, columns, strSelect, strSelectArgs, orderBy);
            Logger.i(TAG, "GetAllContactsWithLookupKeys Queried");
            var result = new Dictionary<string, Contact>();
            try
            {
                while (cursor != null && cursor.MoveToNext())
                {
                    Contact contact = new Contact();
                    contact.Id = cursor.GetInt(0);
                    contact.DisplayName = cursor.GetString(1);
                    contact.PhotoId = cursor.GetInt(2);
                    contact.PhoneticName = cursor.GetString(3);
                    contact.LookupKey = cursor.GetString(4);
                    contact.Starred = cursor.GetInt(5) == 0 ? false : true;
                    contact.TimesContacted = cursor.GetInt(6);
                    contact.LastTimeContacted = cursor.GetLong(7) / 1000;
                    // Keyed by LookupKey through the TryToAdd helper rather than Dictionary.Add.
                    result.TryToAdd(contact.LookupKey, contact);
                }
            }
            catch (Exception e)
            {
                Logger.e(TAG, "GetAllContactsWithLookupKeys Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            Logger.i(TAG, "GetAllContactsWithLookupKeys Finished");
            return result;
        }

        /// <summary>
        /// Finds a contact whose lookup column equals the key exactly, then fills in its phone
        /// number. It returns null when nothing matches. Unlike
        /// AndroidContacts_SyncProcess.GetContactByLookupKey, a key that has since changed on the
        /// device will not be found.
        /// </summary>
        public static Contact GetContactByLookupKey(Context context, string lookup)
        {
            Logger.i(TAG, "GetAllContactsWithLookupKeys Started");
            string[] columns = new string[] { BaseColumns.Id, ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.Contacts.InterfaceConsts.PhotoId, ContactsContract.Contacts.InterfaceConsts.PhoneticName, ContactsContract.ContactsColumns.LookupKey, ContactsContract.Contacts.InterfaceConsts.Starred, ContactsContract.Contacts.InterfaceConsts.TimesContacted, ContactsContract.Contacts.InterfaceConsts.LastTimeContacted };
            // The key is passed as a selection argument rather than joined into the SQL text.
            ICursor cursor = context.ContentResolver.Query(ContactsContract.Contacts.ContentUri, columns, ContactsContract.ContactsColumns.LookupKey + "=?", new string[] { lookup }, null);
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
                    contact.LookupKey = cursor.GetString(4);
                    contact.Starred = cursor.GetInt(5) != 0;
                    contact.TimesContacted = cursor.GetInt(6);
                    contact.LastTimeContacted = cursor.GetLong(7) / 1000;
                }
            }
            catch (Exception e)
            {
                Logger.e(TAG, "GetAllContactsWithLookupKeys Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            // The phone query runs only after this cursor is closed, and only when a contact was
            // found.
            if (contact != null)
            {
                GetContactsPhoneNumberByLookupKey(context, contact);
            }
            Logger.i(TAG, "GetAllContactsWithLookupKeys Finished");
            return contact;
        }

        /// <summary>
        /// Same as GetContactByLookupKey but matches the Contacts _id column; the id is passed as a
        /// string selection argument.
        /// </summary>
        public static Contact GetContactById(Context context, string id)
        {
            Logger.i(TAG, "GetAllContactsWithLookupKeys Started");
            string[] columns = new string[] { BaseColumns.Id, ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.Contacts.InterfaceConsts.PhotoId, ContactsContract.Contacts.InterfaceConsts.PhoneticName, ContactsContract.ContactsColumns.LookupKey, ContactsContract.Contacts.InterfaceConsts.Starred, ContactsContract.Contacts.InterfaceConsts.TimesContacted, ContactsContract.Contacts.InterfaceConsts.LastTimeContacted };
            ICursor cursor = context.ContentResolver.Query(ContactsContract.Contacts.ContentUri, columns, BaseColumns.Id + "=?", new string[] { id }, null);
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
                    contact.LookupKey = cursor.GetString(4);
                    contact.Starred = cursor.GetInt(5) == 0 ? false : true;
                    contact.TimesContacted = cursor.GetInt(6);
                    contact.LastTimeContacted = cursor.GetLong(7) / 1000;
                }
            }
            catch (Exception e)
            {
                Logger.e(TAG, "GetAllContactsWithLookupKeys Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            if (contact != null)
            {
                GetContactsPhoneNumberByLookupKey(context, contact);
            }
            Logger.i(TAG, "GetAllContactsWithLookupKeys Finished");
            return contact;
        }

        /// <summary>
        /// Resolves a lookup key to the contact's numeric _id through the lookup URI, returning -1
        /// when nothing is found or reading fails.
        /// </summary>
        public static int GetContactIDByLookupKey(Context context, string lookupKey)
        {
            Logger.i(TAG, "GetContactIDByLookupKey Started");
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(ContactsContract.Contacts.ContentLookupUri, lookupKey);
            string[] columns = new string[] { BaseColumns.Id };
            var cursor = context.ContentResolver.Query(uri, columns, null, null, null);
            int result = -1;
            try
            {
                if (cursor != null && cursor.MoveToFirst())
                {
                    result = cursor.GetInt(0);
                }
            }
            catch (Exception e)
            {
                Logger.e(TAG, "GetContactIDByLookupKey Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            Logger.i(TAG, "GetContactIDByLookupKey Finished");
            return result;
        }

        /// <summary>
        /// Picks a phone number for an existing contact and writes it into that contact in place;
        /// nothing is returned. Contacts without a lookup key are left unchanged.
        /// </summary>
        public static void GetContactsPhoneNumberByLookupKey(Context context, Contact contact)
        {
            Logger.i(TAG, "GetContactsPhoneNumberByLookupKey Started");
            if (string.IsNullOrEmpty(contact.LookupKey))
            {
                Logger.i(TAG, "GetContactsPhoneNumberByLookupKey Finished - no lookup key");
                return;
            }
            Android.Net.Uri uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
            string[] projection = new string[] { ContactsContract.Data.InterfaceConsts.Data4, ContactsContract.Data.InterfaceConsts.Data1, ContactsContract.ContactsColumns.LookupKey, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.IsSuperPrimary };
            ICursor cursor = null;
            try
            {
                // All phone rows of the contact; the projection order is Data4 (normalized), Data1
                // (number), lookup key, IsSuperPrimary.
                cursor = context.ContentResolver.Query(uri, projection, ContactsContract.ContactsColumns.LookupKey + "=?", new string[] { contact.LookupKey }, null);
                if (cursor != null)
                {
                    // Holds the highest IsSuperPrimary value seen so far as a string, starting at
                    // "0" before any row is read.
                    string superPrimary = "0";
                    if (cursor.MoveToFirst())
                    {
                        // On the first row, a number the caller already set is kept, while the
                        // normalized number is still overwritten when Data4 has a value.
                        if (string.IsNullOrEmpty(contact.PhoneNumber))
                        {
                            contact.PhoneNumber = cursor.GetString(1);
                        }
                        if (!string.IsNullOrEmpty(cursor.GetString(0)))
                        {
                            contact.NormalizedPhoneNum = cursor.GetString(0).Replace("+", string.Empty);
                        }
                        superPrimary = cursor.GetString(3);

                        // Later rows overwrite the choice when their IsSuperPrimary is higher than
                        // the best so far, or when GetIsMobile accepts their number, so the last
                        // such row wins. Example: rows A (super 0), B (super 1), C (super 0,
                        // mobile): B is taken because 1 > 0, then C is taken because it is mobile.
                        while (cursor.MoveToNext())
                        {
                            string number = cursor.GetString(1);
                            // int.Parse throws if the column is null or not numeric; the catch
                            // below then keeps whatever number was saved up to that row.
                            if (int.Parse(cursor.GetString(3)) > int.Parse(superPrimary))
                            {
                                superPrimary = cursor.GetString(3);
                                SaveThisNumber(contact, cursor);
                            }
                            else if (PhoneNumbersLogics.GetIsMobile(number))
                            {
                                SaveThisNumber(contact, cursor);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.e(TAG, "GetContactsPhoneNumberByLookupKey Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }

            Logger.i(TAG, "GetContactsPhoneNumberByLookupKey Finished");
        }

        /// <summary>
        /// Copies the current row's number into the contact. The normalized number is replaced only
        /// when Data4 has a value, so otherwise the contact keeps its earlier normalized number.
        /// </summary>
        private static void SaveThisNumber(Contact contact, ICursor cursor)
        {
            contact.PhoneNumber = cursor.GetString(1);
            
            if (!string.IsNullOrEmpty(cursor.GetString(0)))
            {
                contact.NormalizedPhoneNum = cursor.GetString(0).Replace("+", string.Empty);
            }
        }

        /// <summary>
        /// Builds one entry per lookup key from the phone rows of all contacts, each carrying that
        /// row's number with the plus sign removed from its normalized form.
        /// </summary>
        public static Dictionary<string, Contact> GetContactsByLookup(Context context)
        {
            Logger.i(TAG, "GetContactsByNormalizedPhoneNumbers Started");
            Android.Net.Uri uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
            string[] projection = new string[] { ContactsContract.Data.InterfaceConsts.Data4, ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.Contacts.InterfaceConsts.PhotoId, ContactsContract.Data.InterfaceConsts.ContactId, ContactsContract.Contacts.InterfaceConsts.Starred, ContactsContract.Contacts.InterfaceConsts.TimesContacted, ContactsContract.Data.InterfaceConsts.Data1, ContactsContract.ContactsColumns.LookupKey };
            ICursor cursor = context.ContentResolver.Query(uri, projection, null, null, null);
            var result = new Dictionary<string, Contact>();
            try
            {
                while (cursor != null && cursor.MoveToNext())
                {
                    string normalizedNum = cursor.GetString(0);
                    string pnum = cursor.GetString(6);
                    // Skips rows without a normalized number, and numbers containing '*' or '#',
                    // which are dial codes rather than callable numbers.
                    if (!TextUtils.IsEmpty(normalizedNum) && !pnum.Contains("*") && !pnum.Contains("#"))
                    {
                        var contact = new Contact {
                            DisplayName = cursor.GetString(1),
                            PhotoId = cursor.GetInt(2),
                            Id = cursor.GetInt(3),
                            Starred = cursor.GetInt(4) != 0,
                            TimesContacted = cursor.GetInt(5),
                            NormalizedPhoneNum = normalizedNum.Replace("+", string.Empty),
                            PhoneNumber = pnum,
                            LookupKey = cursor.GetString(7)
                        };
                        // Contacts with several numbers produce several rows with the same lookup
                        // key, all passed to TryToAdd under that key.
                        result.TryToAdd(contact.LookupKey, contact);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.e(TAG, "GetContactsByNormalizedPhoneNumbers Failed", e);
                Raygun.SendHandledException(e);
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            Logger.i(TAG, "GetContactsByNormalizedPhoneNumbers Finished");
            return result;
        }

        /// <summary>
        /// Lists one Contact per distinct normalized number across all phone rows. Starred and
        /// frequently contacted contacts come first, then names in alphabetical order.
        /// </summary>
        public static List<Contact> GetContactsWithPhoneNumbers(Context context)
        {
            Logger.i(TAG, "GetContactsWithPhoneNumbers Started");
            Android.Net.Uri uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
            string[] projection = new string[] { ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId, ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.Contacts.InterfaceConsts.PhotoId, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data4, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, ContactsContract.Contacts.InterfaceConsts.Starred, ContactsContract.Contacts.InterfaceConsts.TimesContacted, ContactsContract.Contacts.InterfaceConsts.LastTimeContacted, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId, ContactsContract.ContactsColumns.LookupKey};
            var result = new List<Contact>();
            // Because rows arrive in this order, the deduplication below keeps the copy from the
            // most starred and most contacted contact when two contacts share a number.
            string orderBy = ContactsContract.Contacts.InterfaceConsts.Starred + " desc, " + ContactsContract.Contacts.InterfaceConsts.TimesContacted + " desc, " + ContactsContract.Data.InterfaceConsts.DisplayName + " asc";
            ICursor cursor = context.ContentResolver.Query(uri, projection, null, null, orderBy);
            if (cursor != null)
            {
                var allNormalizedPhones = new HashSet<string>();
                try
                {
                    while (cursor.MoveToNext())
                    {
                        // A failure on one row is logged and that row skipped; the outer catch
                        // handles failures of the cursor itself.
                        try
                        {
                            Contact contact = new Contact();
                            contact.Id = cursor.GetInt(0);
                            contact.LookupKey = cursor.GetString(9);
                            contact.DisplayName = cursor.GetString(1);
                            contact.PhotoId = cursor.GetInt(2);
                            contact.NormalizedPhoneNum = cursor.GetString(3);
                            contact.PhoneNumber = cursor.GetString(4);
                            // When Data4 is empty, the raw number stands in, so deduplication
                            // compares raw text for such rows: "+1 555 1234" and "5551234" are
                            // treated as different numbers.
                            if (contact.NormalizedPhoneNum.IsNullOrEmpty())
                            {
                                contact.NormalizedPhoneNum = contact.PhoneNumber;
                            }
                            var starred = cursor.GetInt(5);
                            contact.Starred = starred != 0;
                            contact.TimesContacted = cursor.GetInt(6);
                            contact.LastTimeContacted = cursor.GetLong(7) / 1000;
                            // Example: two rows both normalized to "+15551234" give one entry,
                            // from whichever row came first in the sort order. Rows with neither a
                            // normalized nor a raw number are never deduplicated.
                            if (!TextUtils.IsEmpty(contact.NormalizedPhoneNum))
                            {
                                if (allNormalizedPhones.Contains(contact.NormalizedPhoneNum) )
                                {
                                    continue;
                                }
                                else 
                                {
                                    allNormalizedPhones.Add(contact.NormalizedPhoneNum);
                                }
                            }
                            result.Add(contact);
                        }
                        catch (System.Exception e)
                        {
                            Logger.e(TAG, "GetContactsWithPhoneNumbers Failed 1", e);
                            Raygun.SendHandledException(e);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Logger.e(TAG, "GetContactsWithPhoneNumbers Failed 2", e);
                    Raygun.SendHandledException(e);
                }
                finally
                {
                    if (cursor != null)
                    {
                        cursor.Close();
                    }
                }
            }
            Logger.i(TAG, "GetContactsWithPhoneNumbers Finished");
            return result;
        }
    }
}
