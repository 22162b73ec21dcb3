/*
 * Stores business-crunch notification rows in the local SQLite database at WelvaFenDB.s_DBPath,
 * and each call opens its own connection. The read methods catch any failure and log it. When
 * SQLite reports the table missing, they create it and return an empty list, so the table is built
 * on first read. AddOrUpdateBusinessCrunchNotificationDetails combines the others: it reads the
 * stored phone numbers, removes the row for a matching number, then inserts the new row, so an
 * update replaces a row rather than adding a second one. Errors are logged and sent to Raygun
 * instead of being rethrown.
 */
using System.Collections.Generic;
using WelvaFen.DAL.Models;
using WelvaFen.Helpers;
using SQLite;
using System.Linq;

namespace WelvaFen.DAL
{
    public class WelvaFenDB_BusinessCrunchNotifications
    {
        private static string TAG = "WelvaFenDB_BusinessCrunchNotifications";
        /// <summary>
        /// Table creation locks on this object, and the delete in
        /// RemoveBusinessCrunchNotificationDetails hands it to WelvaFenDB.RunOperationSafely, while
        /// reads and inserts open connections without it. It is public, so code outside this class
        /// can take it as well.
        /// </summary>
        public static readonly object s_BusinessCrunchNitificationDetailsLock = new object();

        /// <summary>
        /// Called here only from the read methods' catch blocks after a "no such table" error, and
        /// builds the table from BusinessCrunchNotification's mapping. A failure is reported but
        /// not rethrown, so the calling read still returns its empty result.
        /// </summary>
        private static void CreateTableBusinessCrunchNotificationDetails()
        {
            Logger.i(TAG, $"{nameof(CreateTableBusinessCrunchNotificationDetails)} Started");          
            lock(s_BusinessCrunchNitificationDetailsLock)
            {
                using (var dbwrite = new SQLite.SQLiteConnection(WelvaFenDB.s_DBPath))
                {
                    try
                    {
                        dbwrite.CreateTable<BusinessCrunchNotification>();
                    }
                    catch (System.Exception ex)
                    {
                        Logger.e(TAG, $"{nameof(CreateTableBusinessCrunchNotificationDetails)} Started", ex);

                        Raygun.SendHandledException(ex);
                    }
                }
            }
            Logger.i(TAG, $"{nameof(CreateTableBusinessCrunchNotificationDetails)} Finished");
        }

        public static List<string> GetAllBusinessCrunchesPhones()
        {            
            Logger.i(TAG, $"{nameof(GetAllBusinessCrunchesPhones)} Started");
            using (var dbwrite = new SQLite.SQLiteConnection(WelvaFenDB.s_DBPath))
            {
                try
                {
                    // Loads every row, then projects PhoneNumber in memory, so duplicate or null
                    // numbers in the table come back as they are.
                    List<string> businessCrunchePhones = dbwrite.Table<BusinessCrunchNotification>().ToList().Select(x => x.PhoneNumber).ToList();

                    Logger.i(TAG, $"{nameof(GetAllBusinessCrunchesPhones)} Finished");

                    return businessCrunchePhones;
                }
                catch (System.Exception ex)
                {
                    Logger.e(TAG, $"{nameof(GetAllBusinessCrunchesPhones)} Failed", ex);

                    // Decides by the SQLite error text. A missing table is created now so the next
                    // call can succeed, while any other error just yields an empty list, which
                    // callers cannot tell apart from an empty table.
                    if (ex.Message.Contains("no such table"))
                    {
                        CreateTableBusinessCrunchNotificationDetails();
                    }

                    Logger.i(TAG, $"{nameof(GetAllBusinessCrunchesPhones)} Finished");

                    return new List<string>();
                }
            }
        }

        public static List<BusinessCrunchNotification> GetAllBusinessCrunchesNotifications()
        {            
            Logger.i(TAG, $"{nameof(GetAllBusinessCrunchesNotifications)} Started");
            using (var dbwrite = new SQLite.SQLiteConnection(WelvaFenDB.s_DBPath))
            {
                try
                {
                    var businessCrunchNotifications = dbwrite.Table<BusinessCrunchNotification>().ToList();

                    Logger.i(TAG, $"{nameof(GetAllBusinessCrunchesNotifications)} Finished");

                    return businessCrunchNotifications;
                }
                catch (System.Exception ex)
                {
                    Logger.e(TAG, $"{nameof(GetAllBusinessCrunchesNotifications)} Failed", ex);

                    if (ex.Message.Contains("no such table"))
                    {
                        CreateTableBusinessCrunchNotificationDetails();
                    }

                    Logger.i(TAG, $"{nameof(GetAllBusinessCrunchesNotifications)} Finished");

                    return new List<BusinessCrunchNotification>();
                }
            }
        }
                
        /// <summary>
        /// A plain insert with no duplicate check, and it does not create the table on failure. The
        /// exception is logged and reported, and the caller gets no sign that the row was not
        /// stored.
        /// </summary>
        public static void AddNotificationDetails(BusinessCrunchNotification businessCrunchNotificationDetails)
        {            
            Logger.i(TAG, $"{nameof(AddNotificationDetails)} Started");            
            using (var dbwrite = new SQLite.SQLiteConnection(WelvaFenDB.s_DBPath))
            {
                try
                {
                    dbwrite.Insert(businessCrunchNotificationDetails);
                }
                catch (System.Exception ex)
                {
                    Logger.e(TAG, $"{nameof(AddNotificationDetails)} Failed", ex);

                    Raygun.SendHandledException(ex);

                    Logger.i(TAG, $"{nameof(AddNotificationDetails)} Finished");
                }
            }
        }

        public static void RemoveBusinessCrunchNotificationDetails(string phoneNumber)
        {
            Logger.i(TAG, $"{nameof(RemoveBusinessCrunchNotificationDetails)} Started");

                using (var dbwrite = new SQLite.SQLiteConnection(WelvaFenDB.s_DBPath))
                {
                    try
                    {
                    List<BusinessCrunchNotification> list = dbwrite.Table<BusinessCrunchNotification>().ToList();
                    // Takes the first row whose PhoneNumber equals the argument exactly. The
                    // delete below passes that row's PhoneNumber to Delete<T>, which sqlite-net
                    // treats as the primary key value.
                    BusinessCrunchNotification businessCrunchNotification = (from x in dbwrite.Table<BusinessCrunchNotification>()
                                                                             where x.PhoneNumber == phoneNumber
                                                                             select x).FirstOrDefault();

                    WelvaFenDB.RunOperationSafely((SQLiteConnection dbb) => dbb.Delete<BusinessCrunchNotification>(businessCrunchNotification.PhoneNumber), s_BusinessCrunchNitificationDetailsLock);                    
                }
                catch (System.Exception ex)
                    {
                        Logger.e(TAG, $"{nameof(RemoveBusinessCrunchNotificationDetails)} Failed", ex);

                        Raygun.SendHandledException(ex);
                    }
                }

            Logger.i(TAG, $"{nameof(RemoveBusinessCrunchNotificationDetails)} Finished");
        }

        public static void AddOrUpdateBusinessCrunchNotificationDetails(BusinessCrunchNotification businessCrunchNotificationDetails)
        {            
            Logger.i(TAG, $"{nameof(AddOrUpdateBusinessCrunchNotificationDetails)} Started");            

            using (var dbwrite = new SQLite.SQLiteConnection(WelvaFenDB.s_DBPath))
            {
                try
                {
                    // If the table is missing, this creates it and returns an empty list, so the
                    // flow goes straight to the insert.
                    List<string> businessCrunchNumbers = GetAllBusinessCrunchesPhones();

                    // Exact string match: a number stored as "555 0100" and passed as "5550100"
                    // does not match, so no delete happens and the new row is inserted directly.
                    if (!businessCrunchNumbers.IsNullOrEmpty() && businessCrunchNumbers.Contains(businessCrunchNotificationDetails.PhoneNumber))
                    {
                        RemoveBusinessCrunchNotificationDetails(businessCrunchNotificationDetails.PhoneNumber);
                    }

                    // Runs whether or not a delete happened. The remove and the insert are
                    // separate calls on their own connections, not one transaction.
                    AddNotificationDetails(businessCrunchNotificationDetails);
                }
                catch (System.Exception ex)
                {
                    Logger.e(TAG, $"{nameof(AddOrUpdateBusinessCrunchNotificationDetails)} Failed", ex);

                    Raygun.SendHandledException(ex);
                }
            }

            Logger.i(TAG, $"{nameof(AddOrUpdateBusinessCrunchNotificationDetails)} Finished");
        }
    }
}
