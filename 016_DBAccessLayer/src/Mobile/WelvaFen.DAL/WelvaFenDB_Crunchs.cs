/*
 * Reads and writes Crunch rows in the SQLite database at WelvaFenDB.s_DBPath. Each async method
 * opens its own SQLiteAsyncConnection that stores DateTime values as ticks, and has no try block,
 * so database errors reach the caller through the returned task. SetCrunches instead hands a
 * synchronous replace-all operation to WelvaFenDB.RunOperationSafely.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvaFen.Helpers;
using WelvaFen.DAL.Models;
using SQLite;

namespace WelvaFen.DAL
{
	public class WelvaFenDB_Crunches
	{
		private static string TAG = "WelvaFenDB_Crunches";

		public static async Task InsertCrunchToDbAsync(Crunch crunchLog)
		{
			Logger.i (TAG, "InsertCrunchToDbAsync Called");
			var db = new SQLiteAsyncConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
			await db.InsertAsync(crunchLog);
		}

		public static async Task UpdateCrunchAsync(Crunch crunchLog)
		{
			Logger.i (TAG, "UpdateCrunchAsync Called");
			var db = new SQLiteAsyncConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
			await db.UpdateAsync(crunchLog);
		}

		public static async Task<List<Crunch>> GetCrunchesAsync(int type)
		{
			Logger.i (TAG, "GetCrunchesAsync Called");
			var db = new SQLiteAsyncConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
			// Filters on CrunchType and then sorts newest DateStarted first. Because dates are
			// stored as ticks, the sort compares tick counts.
			var result = await db.Table<Crunch>().Where(s => s.CrunchType == type).OrderByDescending(s => s.DateStarted).ToListAsync();
			return result;
		}

		public static async Task<List<Crunch>> GetCrunchesAsync()
		{
			Logger.i (TAG, "GetCrunchesAsync Called");
			var db = new SQLiteAsyncConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
			var result = await db.Table<Crunch>().OrderByDescending(s => s.DateStarted).ToListAsync();
			return result;
		}

		public static async Task<Crunch> GetCrunchAsync(string phoneNumber)
		{
			Logger.i (TAG, "GetCrunchAsync Called");
			var db = new SQLiteAsyncConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
			
			// Returns the crunch with the latest DateStarted for that Contact, or null when no row
			// matches.
			var result = await db.Table<Crunch>().Where(s => s.Contact == phoneNumber).OrderByDescending(s => s.DateStarted).FirstOrDefaultAsync();
			return result;
		}


		public static void SetCrunches(List<Crunch> crunchesList)
		{
            Logger.i(TAG, "SetCrunches Started");
			WelvaFenDB.RunOperationSafely(db =>
			{
				// Deleting before inserting leaves the table holding exactly crunchesList, and an
				// empty list leaves it empty. No lock object is passed to RunOperationSafely here.
				db.DeleteAll<Crunch>();
				var result = db.InsertAll(crunchesList);
				
				Logger.i(TAG, "SetCrunches Finished");

				return result;
			});
		}


	}
}
