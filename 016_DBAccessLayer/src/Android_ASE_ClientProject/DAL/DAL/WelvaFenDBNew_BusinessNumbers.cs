/*
 * Keeps a local SQLite table of business phone numbers with their regions and answers whether a
 * given number is one of them. SaveBusinessNumbersToTable replaces the whole table from two
 * index-aligned lists, and GetAllBusinesNumbers and GetIsBusinessNumber read it. Both readers
 * create the table when SQLite reports it missing and return an empty list or false. Each call
 * opens its own connection to WelvaFenDB.s_DBPath, and only table creation takes
 * s_BusinessNumberLock. GetIsBusinessNumberFake does no database work and checks the number
 * against fixed strings.
 */
using System.Collections.Generic;
using WelvaFen.DAL.Models;
using WelvaFen.Helpers;
using SQLite;
using System.Linq;

namespace WelvaFen.DAL
{
    public class WelvaFenDB_BusinessNumbers
    {
        private static string TAG = "WelvaFenDB_BusinessNumbers";
        /// <summary>
        /// Taken here only around table creation; it is public, so code outside this class can lock
        /// on it too.
        /// </summary>
        public static readonly object s_BusinessNumberLock = new object();

        private static void CreateTableBusinessNumber()
        {
            Logger.i(TAG, $"{nameof(CreateTableBusinessNumber)} Started");
            
            lock(s_BusinessNumberLock)
            {
                using (var dbwrite = new SQLite.SQLiteConnection(WelvaFenDB.s_DBPath))
                {
                    try
                    {
                        dbwrite.CreateTable<BusinessNumber>();
                    }
                    catch (System.Exception ex)
                    {
                        Logger.e(TAG, $"{nameof(CreateTableBusinessNumber)} Started", ex);

                        Raygun.SendHandledException(ex);
                    }
                }
            }
                        Logger.i(TAG, $"{nameof(CreateTableBusinessNumber)} Finished");
        }

        public static List<string> GetAllBusinesNumbers()
        {            
            Logger.i(TAG, $"{nameof(GetAllBusinesNumbers)} Started");
            using (var dbwrite = new SQLite.SQLiteConnection(WelvaFenDB.s_DBPath))
            {
                try
                {
                    // Returns only the NormalizedNumber column, dropping Region, in the order the
                    // table yields its rows.
                    List<string> phoneNumbers = dbwrite.Table<BusinessNumber>().ToList().Select(x => x.NormalizedNumber).ToList();

                    Logger.i(TAG, $"{nameof(GetAllBusinesNumbers)} Finished");

                    return phoneNumbers;
                }
                catch (System.Exception ex)
                {
                    Logger.e(TAG, $"{nameof(GetAllBusinesNumbers)} Failed", ex);

                    // A missing table is created and an empty list returned. Other failures also
                    // return empty, so the result never signals an error.
                    if (ex.Message.Contains("no such table"))
                    {
                        CreateTableBusinessNumber();
                    }

                    Logger.i(TAG, $"{nameof(GetAllBusinesNumbers)} Finished");

                    return new List<string>();
                }
            }
        }

        public static void SaveBusinessNumbersToTable(List<string> businessNumbers, List<string> businessRegions)
        {            
            Logger.i(TAG, $"{nameof(SaveBusinessNumbersToTable)} Started");
            // These three guards return without touching the table, so the existing rows survive
            // when either list is null or empty or their lengths differ, for example 3 numbers
            // with 2 regions.
            if (businessNumbers.IsNullOrEmpty())
            {
                Logger.i(TAG, $"{nameof(SaveBusinessNumbersToTable)} Finished - no numbers to save");

                return;
            }
            if (businessRegions.IsNullOrEmpty())
            {
                Logger.i(TAG, $"{nameof(SaveBusinessNumbersToTable)} Finished - no regions to save");

                return;
            }
            if (businessNumbers.Count != businessRegions.Count)
            {
                Logger.i(TAG, $"{nameof(SaveBusinessNumbersToTable)} Finished - number of phone numbers and regions, is not equal");

                return;
            }

            var toInsert = new List<BusinessNumber>();

            // Pairs the lists by index: numbers ["A","B"] with regions ["X","Y"] give the rows (A,
            // X) and (B, Y).
            for (int i = 0; i < businessNumbers.Count; i++)
            {
                var localeNumber = new BusinessNumber();

                localeNumber.NormalizedNumber = businessNumbers[i];
                localeNumber.Region = businessRegions[i];

                toInsert.Add(localeNumber);

            }            
           
            using (var dbwrite = new SQLite.SQLiteConnection(WelvaFenDB.s_DBPath))
            {
                try
                {
                    // Full replace: all old rows are deleted before the new set is inserted, so
                    // numbers left out of the new list are dropped. If the table does not exist
                    // this throws and is only logged, since this method does not create the table.
                    dbwrite.DeleteAll<BusinessNumber>();

                    dbwrite.InsertAll(toInsert);
                }
                catch (System.Exception ex)
                {
                    Logger.e(TAG, $"{nameof(SaveBusinessNumbersToTable)} Failed", ex);

                    Raygun.SendHandledException(ex);
                }
            }

            Logger.i(TAG, $"{nameof(SaveBusinessNumbersToTable)} Finished");
        }       

        public static bool GetIsBusinessNumber(string phoneNumber)
        {            
            Logger.i(TAG, $"{nameof(GetIsBusinessNumber)} Started");

            var result = false;

            using (var dbwrite = new SQLite.SQLiteConnection(WelvaFenDB.s_DBPath))
            {
                try
                {                                    
                    // Compares for exact equality against NormalizedNumber, so the caller must
                    // pass the same normalised form that was saved. Only existence is checked, and
                    // Region is ignored.
                    if (dbwrite.Table<BusinessNumber>().Where(x => x.NormalizedNumber == phoneNumber).FirstOrDefault () != null)
                    {
                        result = true;
                    }

                    Logger.i(TAG, $"{nameof(GetIsBusinessNumber)} Finished");

                    return result;
                }
                catch (System.Exception ex)
                {
                    Logger.e(TAG, $"{nameof(GetIsBusinessNumber)} Failed", ex);

                    if (ex.Message.Contains("no such table"))
                    {
                        CreateTableBusinessNumber();
                    }

                    Logger.i(TAG, $"{nameof(GetIsBusinessNumber)} Finished");

                    // result is still false here, so any failure reads as "not a business number".
                    return result;
                }
            }
        }
        /// <summary>
        /// Returns true when the number contains any of four fixed substrings or, after trimming
        /// trailing spaces only, equals one of three fixed values. Leading spaces defeat the exact
        /// matches, and a null argument throws NullReferenceException.
        /// </summary>
        public static bool GetIsBusinessNumberFake(string phoneNumber)
        {

            if (phoneNumber.Contains("*6900") ||
                phoneNumber.Contains("6620000001") ||
                phoneNumber.TrimEnd(' ').Equals("1175") ||
                phoneNumber.Contains("6620000002") ||
                phoneNumber.TrimEnd(' ').Equals("1678") ||
                phoneNumber.Contains("66800000003") ||
                phoneNumber.TrimEnd(' ').Equals("1331")
                
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
