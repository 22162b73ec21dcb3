/*
 * Stores and looks up WelvaFenContact rows, keyed in different methods by LookupKey,
 * NormalizedNumber or the Id primary key. Most reads and writes either run inside
 * WelvaFenDB.RunOperationSafely with s_WelvaFenContactLock passed in, or take that lock themselves
 * around a short-lived SQLiteConnection. Single-row updates, deletes by key and the async methods
 * open a connection without it. Methods with their own try blocks log failures, report them to
 * Raygun and do not rethrow them.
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
	public class WelvaFenDB_WelvaFenContacts
	{
		private static string TAG = "WelvaFenDB_WelvaFenContacts";
		/// <summary>
		/// Used by the lock blocks here and passed to RunOperationSafely. It serializes those
		/// methods against each other, but not against methods that skip it.
		/// </summary>
		public static readonly object s_WelvaFenContactLock = new object();

		public static bool IsWelvaFenContactsListEmpty()
		{
            Logger.i (TAG, "IsWelvaFenContactsListEmpty Started");
			var result = WelvaFenDB.RunOperationSafely (db =>
			{
				// Fetching only the first row is enough to tell empty from non-empty. No lock
				// object is passed for this check.
				var welvaFenContact = db.Table<WelvaFenContact>().FirstOrDefault();

				return welvaFenContact == null;
			});
            Logger.i (TAG, "IsWelvaFenContactsListEmpty Finished");
			return result;
		}

		public static void SaveWelvafenContacts(List<WelvaFenContact> welvafenContacts, bool deleteOldRecords = false)
		{
			Logger.i (TAG, "SaveWelvafenContacts Started");
			if (welvafenContacts.IsNullOrEmpty()) {
				Logger.i (TAG, "SaveWelvafenContacts Finished - no welvafen contacts to save");
				return;
			}
			WelvaFenDB.RunOperationSafely (db =>
			{
				// With deleteOldRecords true the table is cleared first, so it ends up holding
				// exactly welvafenContacts. Otherwise the rows are appended.
				if (deleteOldRecords == true)
				{
					db.DeleteAll<WelvaFenContact>();
				}
                // Logged before InsertAll runs, so this message does not mean the insert
                // succeeded.
                Logger.i (TAG, "SaveWelvafenContacts Finished");
				return db.InsertAll(welvafenContacts);
			}, s_WelvaFenContactLock);
			
		}

		public static List<string> GetThreeWelvaFenContactsLookups()
		{
            Logger.i (TAG, "GetThreeWelvaFenContactsLookups Started");
			var threeWelvaFenContactsLookups = WelvaFenDB.RunOperationSafely(db =>
			{
				// Returns the LookupKey of every row, with no limit on the count, after loading
				// the full rows into memory.
				var welvaFenContactsList = db.Table<WelvaFenContact>().ToList().Select(s => s.LookupKey).ToList();
	            Logger.i (TAG, "GetThreeWelvaFenContactsLookups Finished");

				return welvaFenContactsList;
			}, s_WelvaFenContactLock);
			return threeWelvaFenContactsLookups;
		}

		public static Dictionary<string, WelvaFenContact> GetWelvaFenContactsAsDictionary()
		{
            Logger.i (TAG, "GetWelvaFenContactsAsDictionary Started");
			var result = new Dictionary<string, WelvaFenContact>();
			lock(s_WelvaFenContactLock)
			{
				var db = new SQLiteConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
				var welvaFenContactsList = db.Table<WelvaFenContact>().ToList();
				try 
				{
				    foreach (var contact in welvaFenContactsList)
				    {
				        // Keys are LookupKey values, and how two rows with the same key are
				        // handled is left to TryToAdd. If the loop fails, the entries added so far
				        // are still returned.
				        result.TryToAdd(contact.LookupKey,contact);
				    }
				} 
				catch (Exception ex) 
				{
                    Logger.e (TAG, "GetWelvaFenContactsAsDictionary Failed", ex);
					Raygun.SendHandledException(ex);
				} 
				finally 
				{
				    db.Close();
				}
			}
            Logger.i (TAG, "GetWelvaFenContactsAsDictionary Finished");
			return result;
		}

		public static Dictionary<string, WelvaFenContact> GetAllWelvaFenContactsAsDictionary()
		{
            Logger.i (TAG, "GetAllWelvaFenContactsAsDictionary Started");
			var result = new Dictionary<string, WelvaFenContact>();
			lock (s_WelvaFenContactLock)
			{
				var db = new SQLiteConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
				var welvaFenContactsList = db.Table<WelvaFenContact>().ToList();
				try 
				{
				    foreach (var contact in welvaFenContactsList)
				    {
				        // Same as the method above but keyed by NormalizedNumber, so the
				        // dictionary answers lookups by normalized phone number.
				        result.TryToAdd(contact.NormalizedNumber,contact);
				    }
				} 
				catch (Exception ex) 
				{
                    Logger.e (TAG, "GetAllWelvaFenContactsAsDictionary Failed", ex);
					Raygun.SendHandledException(ex);
				} 
				finally 
				{
				    db.Close();
				}
			}
            Logger.i (TAG, "GetAllWelvaFenContactsAsDictionary Finished");
			return result;
		}

		public static void UpdateWelvafenContactByLookUpKey(List<WelvaFenContact> existingWelvafenContacts)
		{
			Logger.i (TAG, "UpdateWelvafenContactByLookUpKey Started");
			if (existingWelvafenContacts.Count == 0) {
				Logger.i (TAG, "UpdateWelvafenContactByLookUpKey Finished - no existing welvafen contacts to update");
				return;
			}
		}

		public static List<WelvaFenContact> GetWelvaFenContactsByNormalizedPhoneNumber(string normalizedPhoneNumber)
		{
			Logger.i (TAG, "GetWelvaFenContactsByNormalizedPhoneNumber Started");
			var welvaFenContactsList = WelvaFenDB.RunOperationSafely(db =>
			{
				// Returns every matching row, or an empty list when none match.
				var query = db.Table<WelvaFenContact>().Where(s => s.NormalizedNumber == normalizedPhoneNumber).ToList();
				Logger.i (TAG, "GetWelvaFenContactsByNormalizedPhoneNumber Finished");

				return query;
			}, s_WelvaFenContactLock);
			return welvaFenContactsList;
		}

		public static List<WelvaFenContact> GetWelvaFenContactsByNormalizedPhoneNumbers(string normalizedPhoneNumber)
		{
			Logger.i (TAG, "GetWelvaFenContactsByNormalizedPhoneNumbers Started");
			lock (s_WelvaFenContactLock)
			{
				var db = new SQLiteConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
				// Stays null if the query throws, so callers must handle null as well as an empty
				// list.
				List<WelvaFenContact> query = null;
				try 
				{
					query = db.Table<WelvaFenContact>().Where(s => s.NormalizedNumber == normalizedPhoneNumber).ToList();
				} 
				catch (Exception ex) 
				{
                    Logger.e (TAG, "GetWelvaFenContactsByNormalizedPhoneNumbers Failed", ex);
					Raygun.SendHandledException(ex);
				} 
				finally 
				{
				    db.Dispose();
				}
				Logger.i (TAG, "GetWelvaFenContactsByNormalizedPhoneNumbers Finished");
				return query;
			}
		}

		public static WelvaFenContact GetWelvaFenContactByNormalizedPhoneNumber(string normalizedPhoneNumber)
		{
			Logger.i (TAG, "GetWelvaFenContactByNormalizedPhoneNumber Started");
			lock (s_WelvaFenContactLock)
			{
				var db = new SQLiteConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
				WelvaFenContact query = null;
				try 
				{
					// FirstOrDefault yields null when no row matches, and a caught exception also
					// leaves the result null.
					query = db.Table<WelvaFenContact>().FirstOrDefault(s => s.NormalizedNumber == normalizedPhoneNumber);
				} 
				catch (Exception ex) 
				{
                    Logger.e (TAG, "GetWelvaFenContactByNormalizedPhoneNumber Failed", ex);
					Raygun.SendHandledException(ex);
				} 
				finally 
				{
				    db.Dispose();
				}
                Logger.i (TAG, "GetWelvaFenContactByNormalizedPhoneNumber Finished");
				return query;
			}
		}

		public static WelvaFenContact GetWelvaFenContactByWelvaFenContactID(int welvaFenContactID)
		{
			Logger.i (TAG, "GetWelvaFenContactByWelvaFenContactID Started");
				
			lock (s_WelvaFenContactLock)
			{
				var db = new SQLiteConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
                WelvaFenContact query = null;
				try 
				{
					// An ID of 0 skips the query and returns null. Get throws when no row has the
					// key; that exception is caught below, so a missing row also gives null.
					if(welvaFenContactID != 0)
                    {
						query = db.Get<WelvaFenContact>(welvaFenContactID);
					}
				} 
				catch (Exception ex) 
				{
                    Logger.e (TAG, "GetWelvaFenContactByWelvaFenContactID Failed", ex);
					Raygun.SendHandledException(ex);
				} 
				finally 
				{
				    db.Dispose();
				}
                Logger.i (TAG, "GetWelvaFenContactByWelvaFenContactID Finished");
				return query;
			}
		}

	    public static WelvaFenContact GetWelvaFenContactByLookup(string lookup)
		{
			Logger.i (TAG, "GetWelvaFenContactByLookup Started");
			var contact = WelvaFenDB.RunOperationSafely(db =>
			{
				var welvaFenContactByLookup = db.Table<WelvaFenContact>().FirstOrDefault(s => s.LookupKey == lookup);
	            Logger.i (TAG, "GetWelvaFenContactByLookup Finished");

				return welvaFenContactByLookup;
			}, s_WelvaFenContactLock);
			return contact;
		}

		internal static List<WelvaFenContact> GetWelvaFenContactsByLookupList(List<string> lookupList)
		{
            Logger.i(TAG, "GetWelvaFenContactsByLookupList Started");
            var welvaFenContactsList = WelvaFenDB.RunOperationSafely(db =>
            {
				// The lookupList.Contains call becomes an IN test on LookupKey, so only rows whose
				// key is in the list are returned.
				var query = db.Table<WelvaFenContact>().Where(x => lookupList.Contains(x.LookupKey)).ToList() ;
	            Logger.i(TAG, "GetWelvaFenContactsByLookupList Finished");
                return query;
            }, s_WelvaFenContactLock);
            return welvaFenContactsList;
		}

		public static void DeleteWelvaFenContact(WelvaFenContact welvaFenContact)
		{
			Logger.i (TAG, "DeleteWelvaFenContact Called");
			WelvaFenDB.RunOperationSafely(db =>
			{
			    // Only the Id of the passed object is used; its other fields do not affect which
			    // row is deleted.
			    return db.Delete<WelvaFenContact>(welvaFenContact.Id);
			}, s_WelvaFenContactLock);
		}

		public static void UpdateWelvaFenContacts(List<WelvaFenContact> updatedContacts)
		{
			Logger.i (TAG, "UpdateWelvaFenContacts Called");
			WelvaFenDB.RunOperationSafely(db =>
			{
				// UpdateAll matches each object to its row by primary key.
				return db.UpdateAll(updatedContacts);

			}, s_WelvaFenContactLock);
		}

		public static void UpdateWelvaFenContact(WelvaFenContact welvaFenContact)
		{
            Logger.i (TAG, "UpdateWelvaFenContact Started");
				var db = new SQLiteConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
				try 
				{
					// Update matches the row by primary key. This method takes no lock, unlike the
					// locked reads above.
					db.Update(welvaFenContact);
				} 
				catch (Exception ex) 
				{
                    Logger.e (TAG, "UpdateWelvaFenContact Failed", ex);
					Raygun.SendHandledException(ex);
				} 
				finally 
				{
				    db.Dispose();
				}
			Logger.i (TAG, "UpdateWelvaFenContact Finished");
		}

		public static void UpdateWelvafenContactByContact(WelvaFen.Logics.Contacts.Contact contact)
		{
			Logger.i (TAG, "UpdateWelvafenContactByContact Called");
			// The converted object must carry the Id of an existing row for the update to change
			// anything.
			UpdateWelvaFenContact(WelvaFen.Logics.Contacts.ContactExtensionMethods.ToWelvaFenContact(contact));
		}

		public static async Task UpdateWelvaFenContactAsync(WelvaFenContact welvaFenContact)
		{
            Logger.i (TAG, "UpdateWelvaFenContactAsync Started");
				var db = new SQLiteAsyncConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
				try 
				{
					// Awaiting inside the try means database errors are caught, logged and
					// reported here rather than surfacing through the returned task.
					await db.UpdateAsync(welvaFenContact);
				} 
				catch (Exception ex) 
				{
                    Logger.e (TAG, "UpdateWelvaFenContactAsync Failed", ex);
					Raygun.SendHandledException(ex);
				} 
            Logger.i (TAG, "UpdateWelvaFenContactAsync Finished");
		}

		public static void DeleteWelvaFenContactByLookUpKey(IEnumerable<string> lookUpList)
		{
			Logger.i (TAG, "DeleteWelvaFenContactByLookUpKey Started");
			// With no keys this returns without logging the Finished message.
			if(lookUpList.IsNullOrEmpty()) {
				return;
			}
			// Execute takes object arguments, so the keys are put into an object array that binds
			// one value to each placeholder.
			var lookUpArray = lookUpList.Cast<object>().ToArray();
			// Builds one "?" per key. For three keys this yields "?,?,?", giving "in (?,?,?)" with
			// the values bound as parameters rather than written into the SQL text.
			var lookUps = string.Join(",", lookUpArray.Select(x => "?"));
			var db = new SQLiteConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
			try 
			{
				// The table name is written literally and must match the name the WelvaFenContact
				// model maps to.
				var query = string.Format("delete from \"WelvaFenContacts\" where \"LookupKey\" in ({0})",lookUps);
				db.Execute(query, lookUpArray);				

			} 
			catch (Exception ex) 
			{
                Logger.e (TAG, "DeleteWelvaFenContactByLookUpKey Failed", ex);
				Raygun.SendHandledException(ex);
			} 
			finally 
			{
			    db.Dispose();
			}
			Logger.i (TAG, "DeleteWelvaFenContactByLookUpKey Finished");
		}

		public static async Task<WelvaFenContact> GetWelvaFenContactByWelvaFenContactIDAsync(int welvafenContactID)
		{
            Logger.i (TAG, "GetWelvaFenContactByWelvaFenContactIDAsync Started");
				var db = new SQLiteAsyncConnection(WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
				// FindAsync returns null when no row has this ID. With no try block here, database
				// errors surface through the returned task.
				var query = await db.FindAsync<WelvaFenContact>(welvafenContactID);
            Logger.i (TAG, "GetWelvaFenContactByWelvaFenContactIDAsync Finished");
			return query;
		}

		public static void DeleteWelvaFenContactByNormalizedPhoneNumber(string normalizedPhoneNumber)
		{
			Logger.i (TAG, "DeleteWelvaFenContactByNormalizedPhoneNumber Called");

			var db = new SQLiteAsyncConnection (WelvaFenDB.s_DBPath, storeDateTimeAsTicks: true);
			var query = string.Format("delete from \"{0}\" where \"{1}\" = ?","WelvaFenContacts","NormalizedNumber");
			#pragma warning disable CS4014 
			db.ExecuteAsync(query,normalizedPhoneNumber);
			#pragma warning restore CS4014 
		}
	}
}
