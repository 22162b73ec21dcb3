/*
 * Reads and writes Phone rows in the Phones table of the database at WelvaFenDB.s_DBPath. Each
 * method takes s_PhoneLock, opens its own SQLiteConnection, does its work, and disposes the
 * connection in a finally block, so calls to these methods run one at a time and no connection
 * outlives a call. Failures are never rethrown; they are logged and sent to Raygun. Depending on
 * the method, the caller then gets an empty dictionary, null, or nothing. Two methods also index
 * phones by their Number string through TryToAdd, for lookups by number.
 */
using WelvaFen.Helpers;
using WelvaFen.DAL.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using SQLite;

namespace WelvaFen.DAL
{
    public class WelvaFenDB_Phones
    {
        private static string TAG = "WelvaFenDB_Phones";

        /// <summary>
        /// Guards every database call in this class; it is public, so code outside this class can
        /// also take it.
        /// </summary>
        public static readonly object s_PhoneLock = new object();

        /// <summary>
        /// Add a list of new phone objects to the Phones table.
        /// </summary>
        /// <param name="phonesList"></param>
        public static Dictionary<string , Phone> AddPhoneNumbersAndBuildDictionaryByNumber(List<Phone> phonesList)
        {
            Logger.i(TAG, "AddPhoneNumbersAndBuildDictionaryByNumber Started");
            Dictionary<string, Phone> dicPhones = new Dictionary<string , Phone>();

            // A null or empty list returns the new empty dictionary without taking the lock or
            // opening a connection.
            if (phonesList.IsNullOrEmpty())
            {
                Logger.i(TAG, "AddPhoneNumbersAndBuildDictionaryByNumber Finished - no numbers to add");
                return dicPhones;
            }

            lock (s_PhoneLock)
            {
                SQLiteConnection sqliteDB = new SQLiteConnection(WelvaFenDB.s_DBPath, true);

                try
                {
                    // InsertAll runs before any key is added below, so if it throws the loop is
                    // skipped and the caller gets an empty dictionary, the same result as empty
                    // input.
                    sqliteDB.InsertAll(phonesList);
                    foreach (Phone phone in phonesList)
                    {
                        // Keys are the raw Number strings; two phones with the same Number map to
                        // one key, and TryToAdd decides which one stays.
                        dicPhones.TryToAdd(phone.Number, phone);
                    }
                }
                catch (Exception ex)
                {
                    Logger.e(TAG, "AddPhoneNumbersAndBuildDictionaryByNumber Failed", ex);
                    Raygun.SendHandledException(ex);
                }
                finally
                {
                    // The connection is closed here whether the insert succeeded or its exception
                    // was swallowed above.
                    sqliteDB.Dispose();
                }
            }

            Logger.i(TAG, "AddPhoneNumbersAndBuildDictionaryByNumber Finished");

            return dicPhones;
        }

        /// <summary>
        /// Update the phone numbers in the Phones Table.
        /// </summary>
        /// <param name="phonesList"></param>
        public static void UpdatePhoneNumbers(List<Phone> phonesList)
        {
            Logger.i(TAG, "UpdatePhoneNumbers Started");
            // Null or empty input returns before the lock is taken.
            if (phonesList.IsNullOrEmpty())
            {
                Logger.i(TAG, "UpdatePhoneNumbers Finished - no numbers to update");
                return;
            }

            lock (s_PhoneLock)
            {
                SQLiteConnection sqliteDB = new SQLiteConnection(WelvaFenDB.s_DBPath, true);

                try
                {
                    // UpdateAll matches rows by the Id primary key, so each Phone must carry the
                    // Id it was inserted with.
                    sqliteDB.UpdateAll(phonesList);
                }
                catch (Exception ex)
                {
                    Logger.e(TAG, "UpdatePhoneNumbers Failed", ex);
                    Raygun.SendHandledException(ex);
                }
                finally
                {
                    sqliteDB.Dispose();
                }

                Logger.i(TAG, "UpdatePhoneNumbers Finished");
            }
        }

        /// <summary>
        /// Delete phone numbers from the Phones Table.
        /// </summary>
        /// <param name="phones"></param>
        public static void DeletePhoneNumbers(List<Phone> phones)
        {
            Logger.i(TAG, "DeletePhoneNumbers Started");

            // There is no null or empty check here, so an empty list still opens and closes a
            // connection.
            lock (s_PhoneLock)
            {
                SQLiteConnection sqliteDB = new SQLiteConnection(WelvaFenDB.s_DBPath, true);

                try
                {
                    // Each Id is deleted with its own Delete call; if one throws, the loop stops
                    // and earlier deletions remain.
                    foreach (Phone phone in phones)
                    {
                        sqliteDB.Delete<Phone>(phone.Id);
                    }
                }
                catch (Exception ex)
                {
                    Logger.e(TAG, "DeletePhoneNumbers Failed", ex);
                    Raygun.SendHandledException(ex);
                }
                finally
                {
                    sqliteDB.Dispose();
                }
            }

            Logger.i(TAG, "DeletePhoneNumbers Finished");
        }

        /// <summary>
        /// Get all phone numbers from the Phones Table.
        /// </summary>
        /// <returns>Phone numbers list</returns>
        public static List<Phone> GetAllPhoneNumbers()
        {
            Logger.i(TAG, "GetAllPhoneNumbers Started");
            lock (s_PhoneLock)
            {
                SQLiteConnection sqliteDB = new SQLiteConnection(WelvaFenDB.s_DBPath, true);
                List<Phone> phonesList = null;

                try
                {
                    // Rows are sorted ascending by Id; on failure phonesList stays null, and the
                    // caller receives null.
                    phonesList = sqliteDB.Table<Phone>().OrderBy(s => s.Id).ToList();
                }
                catch (Exception ex)
                {
                    Logger.e(TAG, "GetAllPhoneNumbers Failed", ex);
                    Raygun.SendHandledException(ex);
                }
                finally
                {
                    sqliteDB.Dispose();
                }

                Logger.i(TAG, "GetAllPhoneNumbers Finished");

                return phonesList;
            }
        }

        public static Dictionary<string , Phone> GetAllPhoneNumbersDicByNumber()
        {
            Logger.i(TAG, "GetAllPhoneNumbersDicByNumber Started");
            Dictionary<string, Phone> dicPhones = new Dictionary<string, Phone>();

            lock (s_PhoneLock)
            {
                SQLiteConnection sqliteDB = new SQLiteConnection(WelvaFenDB.s_DBPath, true);

                try
                {
                    // This is the same query as GetAllPhoneNumbers, ascending by Id, so with
                    // duplicate Numbers the phone with the lowest Id reaches TryToAdd first.
                    List<Phone> phonesList = sqliteDB.Table<Phone>().OrderBy(s => s.Id).ToList();

                    foreach (Phone phone in phonesList)
                    {
                        dicPhones.TryToAdd(phone.Number, phone);
                    }
                }
                catch (Exception ex)
                {
                    Logger.e(TAG, "GetAllPhoneNumbersDicByNumber Failed", ex);
                    Raygun.SendHandledException(ex);
                    Logger.i(TAG, "GetAllPhoneNumbersDicByNumber Finished - returning null");

                    // Unlike AddPhoneNumbersAndBuildDictionaryByNumber, a failure here returns
                    // null rather than an empty dictionary, so callers can tell an empty table
                    // from a failed read; the finally block still disposes the connection.
                    return null;
                }
                finally
                {
                    sqliteDB.Dispose();
                }

                Logger.i(TAG, "GetAllPhoneNumbersDicByNumber Finished");

                return dicPhones;
            }
        }

        /// <summary>
        /// Deletes all the phone numbers from the DB.
        /// To be called when security code is off. Flushing contents so they cannot be accessed without unlocking.
        /// Will make the phone sync again when it switches to off.
        /// </summary>
        public static void DeleteAllPhones()
        {
            Logger.i(TAG, "DeleteAllPhones Started");

            lock (s_PhoneLock)
            {
                SQLiteConnection sqliteDB = new SQLiteConnection(WelvaFenDB.s_DBPath, true);

                try
                {
                    // DeleteAll removes every row of the Phones table in one call; a failure is
                    // only logged, so the caller cannot tell whether the rows are gone.
                    sqliteDB.DeleteAll<Phone>();
                }
                catch (Exception ex)
                {
                    Logger.e(TAG, "DeleteAllPhones Failed", ex);
                    Raygun.SendHandledException(ex);
                }
                finally
                {
                    sqliteDB.Dispose();
                }

                Logger.i(TAG, "DeleteAllPhones Finished");
            }
        }
    }
}
