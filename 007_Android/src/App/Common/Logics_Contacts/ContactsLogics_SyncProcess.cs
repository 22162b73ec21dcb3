/*
 * Rebuilds the local phone table from the device's address book and asks the server which of those
 * contacts use WelvaFen. Contacts with phones are read into a dictionary, their phones replace
 * every stored phone row, and the contacts are sent in chunks of 10000, each chunk tried up to
 * five times. A chunk call reloads the just-saved phones so it can mark each number the server
 * returns as mobile or not, and it collects one WelvaFenContact for each contact the server flags.
 * After success the marked phones are written back and the collected contacts saved, and progress
 * milestones go to an optional callback throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Widget;
using DataObjects.DataBaseObjects;
using DataObjects.ServerModels;
using WelvaFen.DAL;
using WelvaFen.DAL.Models;
using WelvaFen.Helpers;
using SharedCommuncationObjects;
using DataObjects;

namespace WelvaFen.Logics.Contacts
{
    public class ContactsLogics_SyncProcess
    {
        #region Static Members

        static string TAG = "ContactsLogics_SyncProcess";


        /// <summary>
        /// Outcome of a sync; the two counts are set only when Succeeeded is true and stay zero
        /// otherwise.
        /// </summary>
        public class SyncProcess_Result
        {
            public bool Succeeeded;
            public int NumberOfWelvaFenContacts;
            /// <summary>
            /// Holds the count of Phone entries returned by FillContactsWithPhoneNumbers, not the
            /// count of contacts.
            /// </summary>
            public int NumberOfContacts;
        }
        
        /// <summary>
        /// Receives fixed milestone percentages from 16 to 32 during a sync; values 22 to 30 are
        /// reported again for each chunk and attempt, so the sequence does not always rise.
        /// </summary>
        public interface ISyncProcessIntermediateResult
        {
            void FinishedPercents(int percentage);
        }

        #endregion


        /// <summary>
        /// Runs the sync with no progress callback; the start and finish lines are logged here and
        /// again by the overload it calls.
        /// </summary>
        public static SyncProcess_Result SyncContacts(
            Context context, string myPhoneNumber, string myRegion, List<string> recentPhoneCallsNumbers)
        {
            WelvaFen.Helpers.Logger.i(TAG, "SyncContacts Started");
            SyncProcess_Result syncRes = SyncContacts(context, myPhoneNumber, myRegion, 
                recentPhoneCallsNumbers, null);
            WelvaFen.Helpers.Logger.i(TAG, "SyncContacts Finished");
            return syncRes;
        }

        
        
        /// <summary>
        /// Returns null if anything throws outside the per-chunk server call, a result with
        /// Succeeeded false when the server sync did not end in success, and a filled result
        /// otherwise, so callers have to handle both failure forms.
        /// </summary>
        public static SyncProcess_Result SyncContacts(
            Context context, string myPhoneNumber, string myRegion, List<string> recentPhoneCallsNumbers, 
            ISyncProcessIntermediateResult syncProcessIntermediateResult)
        {
            WelvaFen.Helpers.Logger.i(TAG, "SyncContacts Started");

            try
            {
                var res = new SyncProcess_Result();

                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 1");
                // Keyed by int contact id; the same dictionary is later passed to the chunk call
                // to map server answers back to lookup keys.
                var contacts = AndroidContacts_SyncProcess.GetContactsWhoHavePhones(context);
                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 2");
                List<WelvaFen.DAL.Models.Phone> phones = AndroidContacts_SyncProcess.FillContactsWithPhoneNumbers(context, contacts);
                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 3");

                if (syncProcessIntermediateResult != null)
                {
                    syncProcessIntermediateResult.FinishedPercents(16);
                }

                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 4");
                // The stored phone table is replaced before the server is contacted, so it matches
                // the device even if the sync then fails; SyncListOfContactsWithServer relies on
                // these rows being present when it reloads phones.
                PhoneNumbersLogics.DeleteAll();
                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 5");
                PhoneNumbersLogics.AddPhoneNumbers(phones);
                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 6");

                if (syncProcessIntermediateResult != null)
                {
                    syncProcessIntermediateResult.FinishedPercents(20);
                }

                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 7");
                // For example, 25000 contacts give three chunks of 10000, 10000 and 5000. The
                // chunks are built lazily, so the Count below and the foreach each enumerate them.
                IEnumerable<IEnumerable<ContactWithOriginalNumbers>> contactsSeparatedLists = GetListOfPhoneNumberLists(
                    contacts, 10000);
                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 8");

                if (contactsSeparatedLists != null)
                {
                    WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 9. Number of contacts = " + contactsSeparatedLists.Count());
                }

                List<WelvaFen.DAL.Models.WelvaFenContact> welvafenContacts = new List<WelvaFen.DAL.Models.WelvaFenContact>();
                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 10");

                // Replaced through the out parameter on every call to
                // SyncListOfContactsWithServer.
                List<WelvaFen.DAL.Models.Phone> phonesToRemember = new List<WelvaFen.DAL.Models.Phone>();

                if (syncProcessIntermediateResult != null)
                {
                    syncProcessIntermediateResult.FinishedPercents(21);
                }


                // Stays false when there are no contacts, because no chunk is produced, and that
                // makes the whole sync report failure.
                bool succeeded = false;
                foreach (IEnumerable<ContactWithOriginalNumbers> contactsList in contactsSeparatedLists)
                {
                    if (contactsList.IsNullOrEmpty() == false)
                    {
                        if (syncProcessIntermediateResult != null)
                        {
                            syncProcessIntermediateResult.FinishedPercents(22);
                        }

                        // Up to five attempts per chunk with 50 ms after each failed one; if
                        // myPhoneNumber or myRegion is empty no request is made, so all five
                        // passes only sleep and the chunk counts as failed.
                        for (int i = 0; i < 5; i++)
                        {
                            if (!TextUtils.IsEmpty(myPhoneNumber) && !TextUtils.IsEmpty(myRegion))
                            {
                                succeeded = SyncListOfContactsWithServer(context, myPhoneNumber, myRegion, contactsList, contacts,
                                                                         welvafenContacts, recentPhoneCallsNumbers, out phonesToRemember,
                                                                         syncProcessIntermediateResult);
                            }

                            if (succeeded)
                            {
                                break;
                            }

                            Java.Lang.Thread.Sleep(50);
                        }
                    }
                }

                if (syncProcessIntermediateResult != null)
                {
                    syncProcessIntermediateResult.FinishedPercents(31);
                }

                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 11. Update Server Result = " + succeeded);

                if (succeeded == false)
                {
                    WelvaFen.Helpers.Logger.i(TAG, "SyncContacts Finished - failed to update server");
                    res.Succeeeded = false;
                    return res;
                }

                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 12. Num Of Welvafen Contacts = " + welvafenContacts.Count);

                // Persists the IsMobile flags taken from the server's answer onto the Phone rows
                // reloaded during the chunk call.
                PhoneNumbersLogics.UpdatePhoneNumbers(phonesToRemember);

                if (syncProcessIntermediateResult != null)
                {
                    syncProcessIntermediateResult.FinishedPercents(32);
                }

                WelvaFenDB_WelvaFenContacts.SaveWelvafenContacts(welvafenContacts, true);

                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts 13");

                res.Succeeeded = true;
                res.NumberOfContacts = phones.Count;
                res.NumberOfWelvaFenContacts = welvafenContacts.Count;

                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts Finished");
                return res;
            }
            catch (Exception ex)
            {
                WelvaFen.Helpers.Logger.e2(TAG, "SyncContacts Failed: " + ex.Message);

                // The exception is reported to Raygun and not rethrown; the null return is how the
                // caller learns the sync threw.
                Raygun.SendHandledException(ex);

                WelvaFen.Helpers.Logger.i(TAG, "SyncContacts Finished - because of failure");

                return null;
            }
        }


        /// <summary>
        /// Sends one chunk and, on success, appends to welvafenContactsList and fills
        /// phonesToRemember. Returns false on a connection error, a non-success status, or any
        /// exception while reading the answer.
        /// </summary>
        private static bool SyncListOfContactsWithServer(
            Context context, string myPhoneNumber, string myRegion, IEnumerable<ContactWithOriginalNumbers> contactsList, 
            Dictionary<int, BasicContactDetails> basicContactDetailsDictionary, List<WelvaFen.DAL.Models.WelvaFenContact> welvafenContactsList, 
            List<string> recentPhoneCallsNumbers, out List<Phone> phonesToRemember,
            ISyncProcessIntermediateResult syncProcessIntermediateResult)
        {
            WelvaFen.Helpers.Logger.i(TAG, "SyncListOfContactsWithServer Started");

            BaseResponse<ContactsResponse> response = null;
            // Assigned first so the out parameter is set on every return path, including the early
            // failures.
            phonesToRemember = new List<Phone>();

            try
            {
                var request = new SyncContactsRequest
                {
                    UserPhoneNumber = myPhoneNumber,
                    Region = myRegion,
                    Contacts = contactsList.ToList(),
                    RecentsList = recentPhoneCallsNumbers
                };

                if (syncProcessIntermediateResult != null)
                {
                    syncProcessIntermediateResult.FinishedPercents(23);
                }

                // Any exception thrown by this request lands in the catch below and counts as a
                // connection failure.
                response = Global.ServerAccessLayer.Action.SyncContacts(context, request);

                if (syncProcessIntermediateResult != null)
                {
                    syncProcessIntermediateResult.FinishedPercents(24);
                }

            }
            catch (Exception ex)
            {
                //error connecting to server
                if (syncProcessIntermediateResult != null)
                {
                    syncProcessIntermediateResult.FinishedPercents(25);
                }

                WelvaFen.Helpers.Logger.e2(TAG, "SyncListOfContactsWithServer Failed 1: " + ex.Message);

                Raygun.SendHandledException(ex);

                WelvaFen.Helpers.Logger.i(TAG, "SyncListOfContactsWithServer Finished - because of failure");

                return false;
            }

            if (response.Status == BaseResponse.ResponseStatus.Succeed)
            {
                WelvaFen.Helpers.Logger.i(TAG, "SyncListOfContactsWithServer 1 - sync of cantacts Success");

                if (syncProcessIntermediateResult != null)
                {
                    syncProcessIntermediateResult.FinishedPercents(26);
                }

                try
                {
                    // Reloaded from the database so the lookup below sees the rows that
                    // SyncContacts saved before this call.
                    PhoneNumbersLogics.ReloadAllPhones_Force();

                    if (syncProcessIntermediateResult != null)
                    {
                        syncProcessIntermediateResult.FinishedPercents(27);
                    }

                    List<Phone> phones = PhoneNumbersLogics.GetAllPhonesFromHashList();

                    if (syncProcessIntermediateResult != null)
                    {
                        syncProcessIntermediateResult.FinishedPercents(28);
                    }

                    // Each returned contact carries its numbers with the server's normalized form,
                    // mobile flag and WelvaFen membership flag.
                    foreach (ContactWithPhoneNumbers origObj in response.Content.Contacts)
                    {
                        string logPhoneNumberString = "";
                        List<FullPhoneNumber> contactsWithNumber = origObj.PhoneNumbers;

                        if (contactsWithNumber.IsNullOrEmpty() == false)
                        {
                            for (int i = 0; i < contactsWithNumber.Count; i++)
                            {
                                FullPhoneNumber num = contactsWithNumber[i];
                                if (num != null)
                                {
                                    string phoneNumber = num.Number;
                                    string phoneNormalizedNumber = num.NormalizedNumber;
                                    bool isMobile = num.IsMobile;

                                    // Builds one log line per contact in the form number
                                    // (normalized), number, adding the parenthesis only when a
                                    // normalized form exists.
                                    if (!TextUtils.IsEmpty(logPhoneNumberString))
                                    {
                                        logPhoneNumberString += ", ";
                                    }

                                    logPhoneNumberString += phoneNumber;

                                    if (!TextUtils.IsEmpty(phoneNormalizedNumber))
                                    {
                                        logPhoneNumberString += " (" + phoneNormalizedNumber + ")";
                                    }

                                    Phone phoneToRemember = new Phone();
                                    // Matches by the raw number string the server echoed, taking
                                    // the first stored row with that Number, then copies the
                                    // server's IsMobile onto that row.
                                    phoneToRemember = (from s in phones where s.Number == phoneNumber select s).FirstOrDefault();
                                    phoneToRemember.IsMobile = isMobile;

                                    phonesToRemember.Add(phoneToRemember);
                                }
                            }

                            WelvaFen.Helpers.Logger.i(TAG, "SyncListOfContactsWithServer Checking Numbers: " + logPhoneNumberString);

                            // Only the first number flagged IsInWelvafen is used, so a contact
                            // yields at most one WelvaFenContact even when several of its numbers
                            // are flagged.
                            var contactWelvafenNumber = contactsWithNumber.Find(s => s.IsInWelvafen == true);

                            if (contactWelvafenNumber != null)
                            {
                                WelvaFen.Helpers.Logger.i(TAG, "SyncListOfContactsWithServer Number Is WelvaFen: " + contactWelvafenNumber.NormalizedNumber);

                                // Uses the contact Id echoed by the server; an Id not in the
                                // dictionary throws, the catch below handles it, and the chunk
                                // fails.
                                BasicContactDetails contactMatchingToServerAnswer = basicContactDetailsDictionary[(int)origObj.Id];

                                // New WelvaFen contacts always start with the Ring ringer mode.
                                DAL.Models.WelvaFenContact welvafenContact = new DAL.Models.WelvaFenContact()
                                {
                                    LookupKey = contactMatchingToServerAnswer.LookupKey,
                                    Number = contactWelvafenNumber.Number,
                                    NormalizedNumber = contactWelvafenNumber.NormalizedNumber,
                                    DeviceType = origObj.DeviceType,
                                    PhoneRingerMode = PhoneRingerMode.Ring
                                };

                                welvafenContactsList.Add(welvafenContact);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (syncProcessIntermediateResult != null)
                    {
                        syncProcessIntermediateResult.FinishedPercents(29);
                    }

                    WelvaFen.Helpers.Logger.e2(TAG, "SyncListOfContactsWithServer Failed 2: " + ex.Message);

                    Raygun.SendHandledException(ex);

                    return false;
                }
            }
            else
            {
                if (syncProcessIntermediateResult != null)
                {
                    syncProcessIntermediateResult.FinishedPercents(30);
                }

                WelvaFen.Helpers.Logger.i(
                    TAG, "SyncListOfContactsWithServer 2 - sync of cantacts Failure: " + response.OperationComment);

                string operationComment = response.OperationComment;
                // A Toast has to be shown from a thread with a looper, so it is posted to the main
                // looper and this method can run off the UI thread.
                new Handler(Looper.MainLooper).Post(() =>
                    Toast.MakeText(context, "error in syncing contacts " + operationComment, ToastLength.Short).Show());

                return false;
            }

            WelvaFen.Helpers.Logger.i(TAG, "SyncListOfContactsWithServer Finished");
            return true;
        }


        #region Chunk

        /// <summary>
        /// Generic over the dictionary key only; the key type plays no part in building the chunks.
        /// </summary>
        private static IEnumerable<IEnumerable<ContactWithOriginalNumbers>> GetListOfPhoneNumberLists<T>(Dictionary<T, BasicContactDetails> contacts, int chunk)
        {
            WelvaFen.Helpers.Logger.i(TAG, "GetListOfPhoneNumberLists Started");
            var res = Chunk(GetContactWithOriginalNumbers(contacts), chunk);
            WelvaFen.Helpers.Logger.i(TAG, "GetListOfPhoneNumberLists Finished");
            return res;
        }


        /// <summary>
        /// Lazy: each yielded chunk is a deferred Take over a growing chain of Skip calls, so
        /// reading chunk n walks past the earlier items again. An empty source yields nothing.
        /// </summary>
        private static IEnumerable<IEnumerable<T>> Chunk<T>(IEnumerable<T> source, int chunksize)
        {
            while (source.Any())
            {
                yield return source.Take(chunksize);

                source = source.Skip(chunksize);
            }
        }

        /// <summary>
        /// Converts each contact's details into the ContactWithOriginalNumbers form used in the
        /// server request, copying its phone numbers into an array.
        /// </summary>
        public static List<ContactWithOriginalNumbers> GetContactWithOriginalNumbers<T>(Dictionary<T, BasicContactDetails> contacts)
        {
            WelvaFen.Helpers.Logger.i(TAG, "GetContactWithOriginalNumbers Started");
            //Remove all contacs who do not have phone numbers
            contacts.Remove(contacts.Where(x => x.Value.PhoneNumbers.Count == 0).Select(x => x.Key));

            //Collect all the contacts who have phone numbers
            var contactsList = contacts.Values.Select(item => new ContactWithOriginalNumbers 
                { ID = item.Id, 
                  Numbers = item.PhoneNumbers.ToArray(),
                  DisplayName = item.DisplayName,
                  TimesContacted = item.TimesContacted,
                  Starred = item.Starred}).ToList();


            WelvaFen.Helpers.Logger.i(TAG, "GetContactWithOriginalNumbers Finished");
            return contactsList;
        }
        #endregion
    }
}
