/*
 * Manages the single SQLite file at s_DBPath by creating its tables, running operations on fresh
 * connections and upgrading its schema. A preference under DbVersionName records which schema
 * version is in place. CreateAllTables stamps the current version and rebuilds every table.
 * UpdateDb compares the stored version with DbVersion and runs only the missing migration steps,
 * each of which advances the stored version. Each operation here opens its own SQLiteConnection
 * and disposes it afterwards, and the locking overload of RunOperationSafely serializes callers
 * that share a table lock object.
 */
using System;
using System.IO;
using WelvaFen.DAL.Models;
using WelvaFen.Helpers;
using SQLite;
using Java.Lang;
using Exception = System.Exception;

namespace WelvaFen.DAL
{
    public class WelvaFenDB
    {
        private static string TAG = "WelvaFenDB";
        /*****************************************************/
        private const int DbVersion = 7;
        /// <summary>
        /// Preference key for the installed schema version; changing it would make UpdateDb read a
        /// different key than CreateAllTables and the migration steps write.
        /// </summary>
        private const string DbVersionName = "DbVersion";
        /*****************************************************/
        //get the central Database path
        public static string s_DBPath = Path.Combine(
                 System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "WELVAFENdata.db3");
        /*****************************************************/
        public static bool CreateAllTables()
        {
            // Rebuilds all tables from scratch, retrying up to ten times; returns false only if
            // every attempt fails.
            Logger.i(TAG, "CreateAllTables Started");
            // The version is stamped before the tables are built, so UpdateDb will treat the
            // schema as current even if every attempt below fails.
            SharedPrefsManager.SaveIntPrefs(DbVersionName, DbVersion);

            for (int i = 0; i < 10; i++)
            {
                if (TryCreateAllTables())
                {
                    Logger.i(TAG, "CreateAllTables Finished");
                    return true;
                }
                // Waits 100 ms after each failed attempt, including the last, so ten failures add
                // about one second of sleeping.
                Thread.Sleep(100);
            }

            Logger.i(TAG, "CreateAllTables Finished - Tables Not Created");
            return false;
        }

        /// <summary>
        /// Drops and recreates the six tables in a fixed order, deleting all their rows; the first
        /// exception ends the attempt and leaves the later tables untouched.
        /// </summary>
        private static bool TryCreateAllTables()
        {
            Logger.i(TAG, "TryCreateAllTables Started");
            var dataBase = new SQLiteConnection(s_DBPath, true);
            try
            {
                dataBase.DropTable<AutomaticState>();
                dataBase.CreateTable<AutomaticState>();
                dataBase.DropTable<Crunch>();
                dataBase.CreateTable<Crunch>();
                dataBase.DropTable<WelvaFenContact>();
                dataBase.CreateTable<WelvaFenContact>();
                dataBase.DropTable<Phone>();
                dataBase.CreateTable<Phone>();
                dataBase.DropTable<InvitedContact>();
                dataBase.CreateTable<InvitedContact>();
                dataBase.DropTable<BusinessNumber>();
                dataBase.CreateTable<BusinessNumber>();
            }
            catch (Exception e)
            {
                Logger.e(TAG, "TryCreateAllTables Failed", e);
                Raygun.SendHandledException(e);
                Logger.i(TAG, "TryCreateAllTables Finished - Tables Not Created");
                return false;
            }
            finally
            {
                // Disposed on both the success and the failure path, so a retry does not leave an
                // open connection behind.
                dataBase.Dispose();
            }
            Logger.i(TAG, "TryCreateAllTables Finished");
            return true;
        }

        /// <summary>
        /// Holds tableLocker for the whole open, run and dispose sequence, so callers sharing a
        /// lock object never reach the database at the same time. Failures are logged and reported,
        /// then default(T) (null, 0 or false) is returned, so a caller cannot tell a failure from a
        /// real default result.
        /// </summary>
        public static T RunOperationSafely<T>(Func<SQLiteConnection, T> func, object tableLocker)
        {
            Logger.i(TAG, "RunOperationSafely Started");
            lock (tableLocker)
            {
                var dataBase = new SQLiteConnection(s_DBPath, true);
                try
                {
                    var result = func(dataBase);
                    Logger.i(TAG, "RunOperationSafely Finished");
                    return result;
                }
                catch (Exception ex)
                {
                    Logger.e(TAG, "RunOperationSafely Failed", ex);
                    Raygun.SendHandledException(ex);
                    Logger.i(TAG, "RunOperationSafely Finished");
                    return default(T);
                }
                finally
                {
                    dataBase.Dispose();
                }
            }
        }

        /// <summary>
        /// Same as the overload above but without a lock, so this method does not serialize
        /// concurrent calls.
        /// </summary>
        public static T RunOperationSafely<T>(Func<SQLiteConnection, T> func)
        {
            Logger.i(TAG, "RunOperationSafely 2 Started");
            var dataBase = new SQLiteConnection(s_DBPath, true);
            try
            {
                var result = func(dataBase);
                Logger.i(TAG, "RunOperationSafely 2 Finished");
                return result;
            }
            catch (Exception ex)
            {
                Logger.e(TAG, "RunOperationSafely 2 Failed", ex);
                Raygun.SendHandledException(ex);
                Logger.i(TAG, "RunOperationSafely 2 Finished");
                return default(T);
            }
            finally
            {
                dataBase.Dispose();
            }
        }

        internal class UpdateFactory
        {
            /// <summary>
            /// Steps accumulate in ascending order, each using the lock of the table it creates. A
            /// stored version of 4 gets the Phone step (stamp 5) and the BusinessNumber step (stamp
            /// 7), while a stored 6 gets only the BusinessNumber step.
            /// </summary>
            public static ActionsAccumulating GetAction(int versionCode, int oldVersionCode)
            {
                Logger.i(TAG, "UpdateFactory - GetAction - Started");
                var result = new ActionsAccumulating(2);
                if (oldVersionCode < 3)
                {
                    Logger.i(TAG, "UpdateFactory - GetAction - oldVersionCode < 3");
                    result.AddAction(() => {
                        RunOperationSafely(
                            db => db.CreateTable<WelvaFenContact>(),
                            WelvaFenDB_WelvaFenContacts.s_WelvaFenContactLock);
                        // Stamping after each step lets the stored version advance one step at a
                        // time.
                        SharedPrefsManager.SaveIntPrefs(DbVersionName, 3);
                    });
                }
                if (oldVersionCode < 4)
                {
                    Logger.i(TAG, "UpdateFactory - GetAction - oldVersionCode < 4");
                    result.AddAction(() => {
                        RunOperationSafely(
                            db => db.CreateTable<InvitedContact>(),
                            WelvaFenDB_InvitedContacts.s_InvitedContactLock);
                        SharedPrefsManager.SaveIntPrefs(DbVersionName, 4);
                    });
                }
                if (oldVersionCode < 5)
                {
                    Logger.i(TAG, "UpdateFactory - GetAction - oldVersionCode < 5");
                    result.AddAction(() => {
                        RunOperationSafely(
                            db => db.CreateTable<Phone>(),
                            WelvaFenDB_Phones.s_PhoneLock);
                        SharedPrefsManager.SaveIntPrefs(DbVersionName, 5);
                    });
                }
                // There is no step for version 6, so stored versions 5 and 6 both need only this
                // step.
                if (oldVersionCode < 7)
                {
                    Logger.i(TAG, "UpdateFactory - GetAction - oldVersionCode < 7");
                    result.AddAction(() => {
                        RunOperationSafely(
                            db => db.CreateTable<BusinessNumber>(),
                            WelvaFenDB_BusinessNumbers.s_BusinessNumberLock);
                        SharedPrefsManager.SaveIntPrefs(DbVersionName, 7);
                    });
                }
                Logger.i(TAG, "UpdateFactory - GetAction Finished");
                return result;
            }
        }

        /// <summary>
        /// Holds queued actions and runs them in the order they were added.
        /// </summary>
        internal class ActionsAccumulating
        {
            private readonly System.Collections.Generic.List<System.Action> m_ActionsList;

            public ActionsAccumulating()
            {
                m_ActionsList = new System.Collections.Generic.List<System.Action>();
            }

            /// <summary>
            /// initActionNumber only sets the list's starting capacity; more actions can still be
            /// added.
            /// </summary>
            public ActionsAccumulating(int initActionNumber)
            {
                m_ActionsList = new System.Collections.Generic.List<System.Action>(initActionNumber);
            }

            /// <summary>
            /// Returns the same instance so calls can be chained.
            /// </summary>
            public ActionsAccumulating AddAction(System.Action action)
            {
                m_ActionsList.Add(action);
                return this;
            }

            public void Invoke()
            {
                // An exception thrown by one action propagates and stops the remaining ones.
                m_ActionsList.ForEach(x => x.Invoke());
            }
        }

        /// <summary>
        /// Brings the schema up to DbVersion and reports whether the stored version ended at
        /// DbVersion.
        /// </summary>
        public static bool UpdateDb()
        {
            Logger.i(TAG, "UpdateDb Started");

            int oldVersionCode = SharedPrefsManager.GetInt(DbVersionName);

            if (DbVersion == oldVersionCode)
            {
                Logger.i(TAG, "UpdateDb Finished - no need to update");
                //no need to update
                return true;
            }

            Logger.i(TAG, "SyncPackageUpdate Updating DB!");
            UpdateFactory.GetAction(DbVersion, oldVersionCode)?.Invoke();
            Logger.i(TAG, "SyncPackageUpdate DB update complete");

            // Read again because each step writes its own version. A stored 6 becomes 7 after the
            // last step and the method returns true, while a stored 8 adds no steps and returns
            // false.
            oldVersionCode = SharedPrefsManager.GetInt(DbVersionName);
            Logger.i(TAG, "UpdateDb Finished");
            return DbVersion == oldVersionCode;
        }

    }
}
