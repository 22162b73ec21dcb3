/*
 * Records which phone numbers have already been invited, in the InvitedContact table. Writes
 * insert whole lists, and reads return only the NormalizedNumber of each row. The table is created
 * on demand when a read fails because it does not exist yet. Failures are logged and reported to
 * Raygun rather than thrown, so callers get no error signal.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelvaFen.DAL.Models;
using WelvaFen.Helpers;
using SQLite;

namespace WelvaFen.DAL
{
	public class WelvaFenDB_InvitedContacts
	{
		private static string TAG = "WelvaFenDB_InvitedContacts";
		/// <summary>
		/// Public, but within this class only table creation holds it.
		/// </summary>
		public static readonly object s_InvitedContactLock = new object();

		private static void CreateTableInvitedContact()
		{
			Logger.i (TAG, "CreateTableInvitedContact Started");
			lock (s_InvitedContactLock)
			{
				var db = new SQLiteConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
				try 
				{
					db.CreateTable<InvitedContact>();

				} 
				catch (Exception ex) 
				{
					Logger.e (TAG, "CreateTableInvitedContact Started", ex);
					Raygun.SendHandledException(ex);
				} 
				finally 
				{
				    db.Dispose();
				}
			}
			Logger.i (TAG, "CreateTableInvitedContact Finished");
		}

		public static void SaveInvitedPhoneNumbers(List<InvitedContact> invitedContacts)
		{
			Logger.i (TAG, "SaveInvitedPhoneNumbers Started");
			// A null or empty list returns here, before any connection is opened.
			if (invitedContacts.IsNullOrEmpty()) {
				Logger.i (TAG, "SaveInvitedPhoneNumbers Finished - no invited contacts to save");
				return;
			}
			var db = new SQLiteConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
			try 
			{
				
				db.InsertAll(invitedContacts);
			} 
			catch (Exception ex) 
			{
				Logger.e (TAG, "SaveInvitedPhoneNumbers Failed", ex);
				Raygun.SendHandledException(ex);
			} 
			finally 
			{
				db.Dispose();
			}
			Logger.i (TAG, "SaveInvitedPhoneNumbers Finished");
		}

		public static List<string> GetAllreadyInvitedPhoneNumbers()
		{
			Logger.i (TAG, "GetAllreadyInvitedPhoneNumbers Started");
			var db = new SQLiteConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
			try 
			{
                // Loads every row and then projects in memory, giving one string per row with
                // duplicates kept.
                var result = db.Table<InvitedContact>().ToList().Select(x => x.NormalizedNumber).ToList();
				Logger.i (TAG, "GetAllreadyInvitedPhoneNumbers Finished");
				return result;
				
			} 
			catch (Exception ex) 
			{
				Logger.e (TAG, "GetAllreadyInvitedPhoneNumbers Failed", ex);
				// Matching on the error text lets a first read on a fresh database create the
				// table, so a later call finds it. This call still returns an empty list.
				if (ex.Message.Contains("no such table")) {
					CreateTableInvitedContact ();
				}
				Logger.i (TAG, "GetAllreadyInvitedPhoneNumbers Finished");
				return new List<string>();
			} 
			finally 
			{
				db.Dispose();
			}
		}
	}
}
