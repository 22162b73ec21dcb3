/*
 * Reads the Android call log through the content resolver and turns its rows into contact and call
 * records. GetLatestPhoneCalls pages backwards through the log. A first call fetches the newest 50
 * rows, and each later call passes back the date of the last row read so the next 30 older rows
 * come back. GetRecentPhoneCallsForContact fetches up to 20 calls for one contact, matched by
 * cached name or by number. UniteSameContactsByCallType then folds neighbouring entries for the
 * same number, day and name into one entry with a call count. A failure while reading rows is
 * reported to Raygun, and the list built so far is returned.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using WelvaFen.Logics.Contacts;
using Android.Provider;
using Android.Database;
using Android.Telephony;
using Mindscape.Raygun4Net;
using WelvaFen.Helpers;
using DataObjects;

namespace WelvaFen.Logics.ConnectionsWithContacts
{
    public class CommuncationsWithContactsLogics_Calls
    {
        private const string TAG = "CommuncationsWithContactsLogics_Calls";

        /// <summary>
        /// Returns call-log rows as new Contact objects, newest first. When getListFromTheBegining
        /// is false, recentCallsLastRecordDate must hold the date, in milliseconds since the epoch,
        /// of the last row of the previous page. On return it holds the date of the last row read,
        /// ready for the next page. If no rows come back, it is left unchanged.
        /// </summary>
        public static List<Contact> GetLatestPhoneCalls(Context context, bool getListFromTheBegining, ref long recentCallsLastRecordDate)
        {
            WelvaFen.Helpers.Logger.i(TAG, "GetLatestPhoneCalls Started");

            PreviousCall previousCall = new PreviousCall();
            List<Contact> newContactsToReturn = new List<Contact>();

            ICursor cur;
            if (getListFromTheBegining)
                cur = CreateCursorForRecentNumbers(context, 50);
            else
                cur = CreateCursorForNextRecentNumbers(context, 30, recentCallsLastRecordDate);

            // Tracks the date of the latest row read. It is copied out only after the loop
            // finishes, so an empty query or a read that throws leaves the caller's paging
            // position alone.
            long latestDate = Int64.MaxValue;

            try
            {
                if (cur != null && cur.MoveToFirst())
                {
                    do
                    {
                        // Column indices follow the projection in both cursor factories: 0 number,
                        // 1 cached name, 2 date, 3 type.
                        string phoneNo = cur.GetString(0);
                        string displayNameOfContact = cur.GetString(1);
                        // Rows with an empty number are skipped. Inside a do-while, continue still
                        // runs MoveToNext, so the loop moves on, and such a row does not update
                        // latestDate.
                        if (phoneNo == string.Empty)
                            continue;

                        latestDate = cur.GetLong(2);

                        Contact contact = new Contact();

                        // Falls back from the cached name to the number itself when the number is
                        // longer than two characters, and otherwise to the localized unknown text.
                        // For example, the number "12" with no cached name shows the unknown text.
                        contact.DisplayName = !string.IsNullOrEmpty(displayNameOfContact) ? displayNameOfContact : (phoneNo.Length > 2 ? phoneNo : context.Resources.GetString(Resource.String.UnKnown));
                        contact.LastCallType = cur.GetString(3);
                        // Call-log dates are milliseconds since the Unix epoch in UTC. For
                        // example, 86,400,000 becomes 1970-01-02 00:00 UTC, which is then shifted
                        // to device local time.
                        contact.CallDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(latestDate).ToLocalTime();
                        contact.PhoneNumber = phoneNo;
                        // The raw call-log number also serves as the normalized number, so later
                        // matches on NormalizedPhoneNum compare against the call-log form.
                        contact.NormalizedPhoneNum = phoneNo;

                        newContactsToReturn.Add(contact);
                    }
                    while (cur.MoveToNext());
                    recentCallsLastRecordDate = latestDate;
                }
            }
            catch (Exception ex)
            {
                WelvaFen.Helpers.Logger.i(TAG, "GetLatestPhoneCalls Failed " + ex.Message);
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Helpers.Raygun.DefaultRayGunArguments);
                }
            }
            finally
            {
                // The cursor is closed even when reading throws, and the rows gathered before the
                // failure are still returned.
                if (cur != null)
                    cur.Close();
            }
            WelvaFen.Helpers.Logger.i(TAG, "GetLatestPhoneCalls Finished");
            return newContactsToReturn;
        }

        /// <summary>
        /// Queries the newest numberOfRecords call-log rows. If the query throws, it returns null,
        /// which GetLatestPhoneCalls treats as no rows.
        /// </summary>
        private static ICursor CreateCursorForRecentNumbers(Context context, int numberOfRecords)
        {
            WelvaFen.Helpers.Logger.i(TAG, "CreateCursorForRecentNumbers Started");

            string[] projection = new string[]{
                CallLog.Calls.Number,
                CallLog.Calls.CachedName,
                CallLog.Calls.Date,
                CallLog.Calls.Type
            };

            // The row limit rides on the sort order string, giving for example "date DESC LIMIT
            // 50".
            var sortOrder = String.Format("{0} DESC LIMIT {1}", CallLog.Calls.Date, numberOfRecords);

            ICursor cur = null;
            try
            {
                cur = context.ContentResolver.Query(CallLog.Calls.ContentUri, projection, null, null, sortOrder);
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Helpers.Raygun.DefaultRayGunArguments);
                }
            }

            WelvaFen.Helpers.Logger.i(TAG, "CreateCursorForRecentNumbers Finished");
            return cur;
        }

        /// <summary>
        /// Uses the same projection as CreateCursorForRecentNumbers, so the column indices read in
        /// GetLatestPhoneCalls hold for both cursors.
        /// </summary>
        private static ICursor CreateCursorForNextRecentNumbers(Context context, int numberOfRecords, long fromDate)
        {
            WelvaFen.Helpers.Logger.i(TAG, "CreateCursorForNextRecentNumbers Started");

            string[] projection = new string[]{
                CallLog.Calls.Number,
                CallLog.Calls.CachedName,
                CallLog.Calls.Date,
                CallLog.Calls.Type
            };

            var sortOrder = String.Format("{0} DESC LIMIT {1}", CallLog.Calls.Date, numberOfRecords);
            // The comparison is strictly less-than, so rows dated exactly fromDate are not
            // returned and the last row of the previous page is not repeated.
            var selection = String.Format("{0} < ?", CallLog.Calls.Date);

            ICursor cur = null;
            try
            {
                cur = context.ContentResolver.Query(CallLog.Calls.ContentUri, projection, selection, new String[] { fromDate.ToString() }, sortOrder);
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Helpers.Raygun.DefaultRayGunArguments);
                }
            }

            WelvaFen.Helpers.Logger.i(TAG, "CreateCursorForNextRecentNumbers Finished");
            return cur;
        }

        //UPDATE RECAENT CALELS FOR THE CONTACTS
        public static List<CommunicationWithContact_Call> GetRecentPhoneCallsForContact(Context context, Contact contact)
        {
            // Builds up to 20 recent call records for one contact, newest first. The cursor
            // columns here are 0 number, 1 date, 2 type and 3 duration in seconds.
            List<CommunicationWithContact_Call> recentCallsNumbers = new List<CommunicationWithContact_Call>();
            ICursor cur = CreateCursorForRecentCalls(context, contact);
            try
            {
                if (cur != null && cur.MoveToFirst())
                {
                    do
                    {
                        string phoneNo = cur.GetString(0);
                        // The duration is shown as hours:minutes:seconds; for example, 3725
                        // seconds gives "01:02:05". Whole days are not part of the format.
                        var durition = TimeSpan.FromSeconds(cur.GetDouble(3));
                        if (phoneNo == string.Empty)
                            continue;

                        CommunicationWithContact_Call commToReturn = new CommunicationWithContact_Call() { CallType = cur.GetString(2), CallDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(cur.GetLong(1)).ToLocalTime() , CallDuration = durition.ToString(@"hh\:mm\:ss"), PhoneNum = phoneNo };
                        recentCallsNumbers.Add(commToReturn);
                    }
                    while (cur.MoveToNext());
                }
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Helpers.Raygun.DefaultRayGunArguments);
                }
            }
            finally
            {
                if (cur != null)
                    cur.Close();
            }
            return recentCallsNumbers;
        }


        /// <summary>
        /// A contact with a positive Id is matched on a cached name equal to its DisplayName. Any
        /// other contact is matched on a number equal to its NormalizedPhoneNum, and a PhoneNumber
        /// of "-1" narrows that query to the single newest row.
        /// </summary>
        private static ICursor CreateCursorForRecentCalls(Context context, Contact contact)
        {
            string[] projection = new string[]{
                CallLog.Calls.Number,
                CallLog.Calls.Date,
                CallLog.Calls.Type,
                CallLog.Calls.Duration,
                CallLog.Calls.CachedName
            };

            var sortOrder = String.Format("{0} DESC LIMIT {1}", CallLog.Calls.Date, 20);
            ICursor cur;

            if (contact.Id > 0)
            {
                var whereClause = String.Format("{0} = ?", CallLog.Calls.CachedName);
                cur = context.ContentResolver.Query(CallLog.Calls.ContentUri, projection, whereClause, new String[] { contact.DisplayName }, sortOrder);
            }
            else
            {
                if (contact.PhoneNumber == "-1")
                {
                    sortOrder = String.Format("{0} DESC LIMIT {1}", CallLog.Calls.Date, 1);
                }
                cur = context.ContentResolver.Query(CallLog.Calls.ContentUri, projection, "number = ? ", new String[] { contact.NormalizedPhoneNum }, sortOrder);
            }

            return cur;
        }


        /// <summary>
        /// Remembers the last entry kept by UniteSameContactsByCallType, so that the next entry can
        /// be compared against it.
        /// </summary>
        public class PreviousCall : IEquatable<CommunicationWithContact>
        {
            public string DisplayName { get; set; }
            public string prevType;
            public string prevNum;
            public DateTime prevDate;
            public int prevID;
            /// <summary>
            /// True only when a previous number is set, the numbers match (with hyphens ignored, or
            /// through the normalized number), and both fall on the same calendar date. For
            /// example, "050-123" at 09:00 matches "050123" at 23:00 on the same day, but not at
            /// 00:01 on the next day.
            /// </summary>
            public bool Equals(CommunicationWithContact callOrCrunch)
            {
                if (string.IsNullOrEmpty(prevNum)) return false;
                if (callOrCrunch.contact.PhoneNumber.Replace("-", "") == prevNum.Replace("-", "") || callOrCrunch.contact.NormalizedPhoneNum == prevNum)
                    return callOrCrunch.timeOfConnection.Date == prevDate.Date;

                return false;
            }
        }

        /// <summary>
        /// Walks source in order and merges an entry into the last kept one when PreviousCall
        /// matches and the display names are equal. Only neighbours are compared, so the sequence
        /// A, A, B, A yields A (count 2), B, A (count 1). Each kept entry has its CallCount reset
        /// to 1, and the contacts inside source are changed in place.
        /// </summary>
        public static Tuple<List<CommunicationWithContact>> UniteSameContactsByCallType(List<CommunicationWithContact> source)
        {
            WelvaFen.Helpers.Logger.i(TAG, "UniteSameContacts Started");

            CommuncationsWithContactsLogics_Calls.PreviousCall previousCall = new CommuncationsWithContactsLogics_Calls.PreviousCall();
            List<CommunicationWithContact> unitedList = new List<CommunicationWithContact>();
            List<Contact> contactsToUpdate = new List<Contact>();

            foreach (var comm in source)
            {
                if(previousCall.Equals(comm) && comm.contact.DisplayName == previousCall.DisplayName)
                {
                    unitedList[unitedList.Count-1].contact.CallCount++;
                    // A merged call of type "3" sets the kept entry's type to "3", so that type
                    // survives the merge.
                    if (comm.contact.LastCallType == "3")
                        unitedList[unitedList.Count-1].contact.LastCallType = "3";
                }
                else
                {
                    comm.contact.CallCount = 1;
                    unitedList.Add(comm);

                    // The remembered type is the contact's last call type when one is set, and
                    // otherwise the connection type.
                    if (!string.IsNullOrEmpty(comm.contact.LastCallType))
                        previousCall.prevType = comm.contact.LastCallType.ToString();
                    else
                        previousCall.prevType = comm.connectionType.ToString();

                    previousCall.prevNum = comm.contact.PhoneNumber;
                    previousCall.prevDate = comm.timeOfConnection;
                    previousCall.DisplayName = comm.contact.DisplayName;
                }

                if(comm.contact.NormalizedPhoneNum == null)
                {
                    contactsToUpdate.Add(comm.contact);
                }
            }

            WelvaFen.Helpers.Logger.i(TAG, "UniteSameContacts Finished");
            return new Tuple<List<CommunicationWithContact>>(unitedList);
        }
    }
}
