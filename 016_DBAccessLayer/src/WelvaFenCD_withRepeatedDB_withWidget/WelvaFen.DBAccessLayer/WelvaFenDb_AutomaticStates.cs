/*
 * Stores, lists and clears AutomaticState rows in the shared database file. Saving and removing
 * single rows run asynchronously on an SQLiteAsyncConnection. Listing and clearing open a
 * synchronous connection, hold AutomaticStateLock around the table work and dispose the connection
 * afterwards. Failures in the synchronous methods are logged and reported, not thrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelvaFen.DAL.Models;
using WelvaFen.Helpers;
using SQLite;

namespace WelvaFen.DAL
{
    public class WelvaFenDB_AutomaticStates
    {
        private static string TAG = "WelvaFenDB_AutomaticStates";

        /// <summary>
        /// Taken only by GetAllAutomaticStates and RemoveAllAutomaticStates; the async save and
        /// remove do not use it.
        /// </summary>
        private static readonly object AutomaticStateLock = new object();


        public static async Task SaveAutomaticStateAsync(AutomaticState automaticState)
        {
            Logger.i(TAG, "SaveAutomaticStateAsync Called");
            var dataBase = new SQLiteAsyncConnection(WelvaFenDB.s_DBPath, true);
            // The method finishes when the awaited insert does, and any exception reaches the
            // caller through the returned task.
            await dataBase.InsertAsync(automaticState);
        }

        public static async Task RemoveAutomaticStateAsync(AutomaticState automaticState)
        {
            Logger.i(TAG, "RemoveAutomaticStateAsync Called");
            var dataBase = new SQLiteAsyncConnection(WelvaFenDB.s_DBPath, true);
            await dataBase.DeleteAsync(automaticState);
        }

        /// <summary>
        /// Returns the states ordered by Date ascending; on failure it returns the empty list
        /// created below instead of throwing.
        /// </summary>
        public static System.Collections.Generic.List<AutomaticState> GetAllAutomaticStates()
        {
            Logger.i(TAG, "GetAllAutomaticStates Started");
            var result = new System.Collections.Generic.List<AutomaticState>();
            var dataBase = new SQLiteConnection(WelvaFenDB.s_DBPath, true);
            try
            {
                lock(AutomaticStateLock)
                    result = dataBase.Table<AutomaticState>().OrderBy(s => s.Date).ToList();
            }
            catch (Exception ex)
            {
                Logger.e(TAG, "GetAllAutomaticStates Failed", ex);
                Raygun.SendHandledException(ex);
            }
            finally
            {
                dataBase.Dispose();
            }
            Logger.i(TAG, "GetAllAutomaticStates Finished");
            return result;
        }

        public static void RemoveAllAutomaticStates()
        {
            Logger.i(TAG, "RemoveAllAutomaticStates Started");
            var dataBase = new SQLiteConnection(WelvaFenDB.s_DBPath, true);
            try
            {
                lock (AutomaticStateLock)
                {
                    // Dropping and recreating the table clears every row and resets the table to
                    // the current AutomaticState schema.
                    dataBase.DropTable<AutomaticState>();
                    dataBase.CreateTable<AutomaticState>();
                }
            }
            catch (Exception ex)
            {
                Logger.e(TAG, "RemoveAllAutomaticStates Failed", ex);
                Raygun.SendHandledException(ex);
            }
            finally
            {
                dataBase.Dispose();
            }

            Logger.i(TAG, "RemoveAllAutomaticStates Finished");
        }
    }
}
