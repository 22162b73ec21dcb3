/*
 * Orders and groups contact lists and call or crunch histories for display. SortContactsByType
 * returns a reordered copy for the starred-and-most-contacted and WelvaFen orders, while
 * SortContactsByType2 reorders the caller's list in place with comparers.
 * SplitContactsIntoGroupsByType picks one splitter per sort type and returns its keyed groups. The
 * three history methods sort communications newest first before grouping them by day, either
 * through the date splitter or, for calls and crunches, by building Today, Yesterday or day/month
 * keys directly. No state is kept between calls apart from constants.
 */
using System;
using WelvaFen.Logics.Contacts;
using System.Collections.Generic;
using System.Linq;
using SharedCommuncationObjects;
using Android.Content;
using WelvaFen.Helpers;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Helpers;
using Android.App;

namespace WelvaFen
{

	public static class SortContactsLogics
	{
		const string TAG = "SortContactsLogics";
		/// <summary>
		/// Default cap on how many non-starred, most-contacted contacts are placed ahead of the
		/// rest by both sort methods.
		/// </summary>
		private const int MAX_NUMBER_OF_MOST_CONTACTED = 20;

		/// <summary>
		/// Only the Star_And_Most_Contacted and WelvaFen orders change anything here; any other
		/// sort type returns the same list object untouched.
		/// </summary>
		public static List<Contact> SortContactsByType(ContactsSortType contactsSortType, List<Contact> contactsList, int amountOfMostContactedToAdd = MAX_NUMBER_OF_MOST_CONTACTED)
		{
			Logger.i (TAG, "SortContactsByType Started");

			// A null list is returned as null rather than treated as empty.
			if (contactsList == null) {
				Logger.i (TAG, "SortContactsByType Finished - no contacts");
				return contactsList;
			}

			if (contactsSortType == ContactsSortType.Star_And_Most_Contacted) {
				Logger.i (TAG, "SortContactsByType 1");
				// ToList makes a copy, so the removals below and the final Clear/AddRange change
				// only the copy, and the caller's list keeps its order.
				contactsList = contactsList.ToList ();

				List<Contact> orderdContacts = new List<Contact>();

				Logger.i (TAG, "SortContactsByType 2");
				int maxTimesContacted = 0;
				// Get list of starred contacts and max times contacted
				for(int i = 0; i < contactsList.Count; i++){
					Contact contact = contactsList [i];
					if (contact.Starred) {
						orderdContacts.Add (contact);
						contactsList.RemoveAt (i);
						--i;
					}
					else {
						int contactTimesContacted = contact.TimesContacted;
						if(contactTimesContacted > maxTimesContacted) {
							maxTimesContacted = contactTimesContacted;
						}
					}
				}

				Logger.i (TAG, "SortContactsByType 3");
				// Get list of most contacted contacts
				bool isInMiddleOfDisscusion = false;
				int contactsAmount = 0;
				// Each pass moves out every contact whose count equals the current maximum and
				// meanwhile finds the next lower count. Example with counts 5,3,5,1 and a cap of
				// 3: the first pass takes both 5s, the second takes the 3 and hits the cap, and
				// the 1 is left for the tail.
				while(!isInMiddleOfDisscusion){
					int nextMaxTimesContacted = 0;
					for (int i = 0; i < contactsList.Count; i++) {
						Contact contact = contactsList [i];
						if (contact.TimesContacted == maxTimesContacted) {
							orderdContacts.Add (contact);
							contactsList.RemoveAt (i);
							--i;

							++contactsAmount;
							// The cap can stop a pass midway, so contacts tied at that count may
							// be split between the promoted part and the tail; because the check
							// uses ==, a cap of zero or less is never met.
							if (contactsAmount == amountOfMostContactedToAdd) {
								isInMiddleOfDisscusion = true;
								break;
							}
						} else {
							int contactTimesContacted = contact.TimesContacted;
							if (contactTimesContacted > nextMaxTimesContacted) {
								nextMaxTimesContacted = contactTimesContacted;
							}
						}
					}

					// Passes end once no remaining contact has a count above zero.
					if(nextMaxTimesContacted == 0){
						isInMiddleOfDisscusion = true;
					}
					else {
						maxTimesContacted = nextMaxTimesContacted;
					}
				}

				Logger.i (TAG, "SortContactsByType 4");
				// Whatever was not promoted follows in its original relative order.
				orderdContacts.AddRange(contactsList);

				Logger.i (TAG, "SortContactsByType 5");
				contactsList.Clear();
				contactsList.AddRange(orderdContacts);
				Logger.i (TAG, "SortContactsByType 6");
			} 
			else if (contactsSortType == ContactsSortType.WelvaFen) {
				Logger.i (TAG, "SortContactsByType 7");
				contactsList = contactsList.ToList ();

				List<Contact> orderdContacts = new List<Contact>();

				Logger.i (TAG, "SortContactsByType 8");
				// Get list contacts in welvafen and remove them from main list
				for(int i = 0; i < contactsList.Count; i++){
					Contact contact = contactsList [i];
					if (contact.IsInWelvaFen) {
						orderdContacts.Add (contact);
						contactsList.RemoveAt (i);
						--i;
					}
				}

				Logger.i (TAG, "SortContactsByType 9");
				orderdContacts.AddRange(contactsList);

				Logger.i (TAG, "SortContactsByType 10");
				contactsList.Clear();
				contactsList.AddRange(orderdContacts);
				Logger.i (TAG, "SortContactsByType 11");
			}

			Logger.i (TAG, "SortContactsByType Finished");

			return contactsList;
		}
		
		/// <summary>
		/// Sorts the caller's list in place; a null list returns quietly.
		/// </summary>
		public static void SortContactsByType2(ContactsSortType contactsSortType, List<Contact> contactsList, int numberOfMostContacted = MAX_NUMBER_OF_MOST_CONTACTED)
		{
			Logger.i (TAG, "SortContactsByType Started");

			if (contactsList == null) {
				Logger.i (TAG, "SortContactsByType Finished - no contacts");
				return;
			}

			if (contactsSortType == ContactsSortType.Star_And_Most_Contacted) {
				Logger.i (TAG, "SortContactsByType 1");

				List<Contact> orderdContacts = new List<Contact>();

				Logger.i (TAG, "SortContactsByType 2");
				int numberOfContactsAddedFromTimesContacted = 0;
				// Sort list by star (starred completly to the beggining and what is left not starred contacts)
				contactsList.Sort(new ContactsComparer_ByStar());

				Logger.i (TAG, "SortContactsByType 3");
				// Move starred contacts to ordered list
				while(contactsList.Count > 0 && contactsList[0].Starred) {
					orderdContacts.Add(contactsList[0]);
					contactsList.RemoveAt(0);
				}

				Logger.i (TAG, "SortContactsByType 4");
				if(contactsList.Count > 0) {
				Logger.i (TAG, "SortContactsByType 5");
				// Sort list by times contacted (start by contacts that contacted the most)
				contactsList.Sort(new ContactsComparer_ByTimesContacted());

				Logger.i (TAG, "SortContactsByType 6");
				// Add the most contacted contacts to ordered list
					while(contactsList.Count > 0 && contactsList[0].TimesContacted > 0 && numberOfContactsAddedFromTimesContacted < numberOfMostContacted) {
						orderdContacts.Add(contactsList[0]);
						contactsList.RemoveAt(0);
						++numberOfContactsAddedFromTimesContacted;
					}
					Logger.i (TAG, "SortContactsByType 7");
				}

				Logger.i (TAG, "SortContactsByType 8");
				// Sort list by name
				contactsList.Sort(new ContactsComparer_ByName());

				Logger.i (TAG, "SortContactsByType 9");
				// Add to sorted contacts list all contacts sorted by name
				orderdContacts.AddRange(contactsList);

				Logger.i (TAG, "SortContactsByType 10");
				// Move back to original list all the sorted contacts
				contactsList.Clear();
				contactsList.AddRange(orderdContacts);
				Logger.i (TAG, "SortContactsByType 11");
			} 
			else {
				Logger.i (TAG, "SortContactsByType 12");
				IComparer<Contact> contactsComparer = null;

				if (contactsSortType == ContactsSortType.Star) {
					contactsComparer = new ContactsComparer_ByStar();
				} else if (contactsSortType == ContactsSortType.WelvaFen) {
					contactsComparer = new ContactsComparer_ByWelvaFen();
				} else if (contactsSortType == ContactsSortType.TimesContacted) {
					contactsComparer = new ContactsComparer_ByTimesContacted();
				} else if (contactsSortType == ContactsSortType.Availability) {
					contactsComparer = new ContactsComparer_ByAvailability();
				} else if (contactsSortType == ContactsSortType.RecentlyUpdatedStateOrAutomatic) {
					contactsComparer = new ContactsComparer_ByRecentlyUpdatedStateOrAutomatic();
				} else if (contactsSortType == ContactsSortType.RecentlyUpdatedTextOrColor) {
					contactsComparer = new ContactsComparer_ByRecentlyUpdatedTextOrColor();
				} else {
					// Name, Date_Talked and any other value not listed fall back to name order.
					contactsComparer = new ContactsComparer_ByName();
				}

				Logger.i (TAG, "SortContactsByType 13");
				if(contactsComparer != null){
					contactsList.Sort(contactsComparer);
				}
				Logger.i (TAG, "SortContactsByType 14");
			}

			Logger.i (TAG, "SortContactsByType Finished");
		}
		
		/// <summary>
		/// Star_And_Most_Contacted, Star, WelvaFen, TimesContacted, Availability, both
		/// RecentlyUpdated orders and Date_Talked each get their own splitter; Name and any other
		/// value group by alphabet, and the result is whatever that splitter returns.
		/// </summary>
		public static Dictionary<string, List<Contact>> SplitContactsIntoGroupsByType(Context context, ContactsSortType contactsSortType, List<Contact> contactsList)
		{
			Logger.i (TAG, "SplitContactsIntoGroupsByType Started");

			Dictionary<string, List<Contact>> resultContacts = null;

			ContactsSplitterIntoGroups_Base contactsSplitter = null;

			if (contactsSortType == ContactsSortType.Star_And_Most_Contacted) {
				contactsSplitter = new ContactsSplitterIntoGroups_ByStarAndTimesContacted();
			} 
			else if (contactsSortType == ContactsSortType.Star) {
				contactsSplitter = new ContactsSplitterIntoGroups_ByStar();
			} 
			else if (contactsSortType == ContactsSortType.WelvaFen) {
				contactsSplitter = new ContactsSplitterIntoGroups_ByWelvaFen();
			} 
			else if (contactsSortType == ContactsSortType.TimesContacted) {
				contactsSplitter = new ContactsSplitterIntoGroups_ByTimesContacted();
			}
			else if (contactsSortType == ContactsSortType.Availability) {
				contactsSplitter = new ContactsSplitterIntoGroups_ByAvailability();
			} 
			else if (contactsSortType == ContactsSortType.RecentlyUpdatedStateOrAutomatic) {
				contactsSplitter = new ContactsSplitterIntoGroups_ByRecentlyUpdatedStateOrAutomatic();
			}
			else if (contactsSortType == ContactsSortType.RecentlyUpdatedTextOrColor) {
				contactsSplitter = new ContactsSplitterIntoGroups_ByRecentlyUpdatedTextOrColor();
			}
			else if (contactsSortType == ContactsSortType.Date_Talked) {
				contactsSplitter = new ContactsSplitterIntoGroups_ByDate();
			}
			else {
				contactsSplitter = new ContactsSplitterIntoGroups_ByAlphabet();
			}

			if(contactsSplitter != null){
				resultContacts = contactsSplitter.SplitContactsIntoGroups(context, contactsList);
			}

			Logger.i (TAG, "SplitContactsIntoGroupsByType Finished");

			return resultContacts;
		}

		public static Dictionary<string, List<CommunicationWithContact>> SplitContactsAndCrunchesIntoGroupsByType(Context context, List<CommunicationWithContact> callsAndCrunches)
		{
			// OrderByDescending is stable and builds a new list, so the date splitter gets entries
			// newest first while the caller's list is left in its own order.
			callsAndCrunches = callsAndCrunches.OrderByDescending(s => s.timeOfConnection).ToList();

			Dictionary<string, List<CommunicationWithContact>> resultContacts = null;

			ContactsSplitterIntoGroups_ByDate contactsSplitter = new ContactsSplitterIntoGroups_ByDate();
			resultContacts = contactsSplitter.SplitContactsAndCrunchesIntoGroups(context, callsAndCrunches);
 
			return resultContacts;
		}

		public static Dictionary<string, List<CommunicationWithContact_Call>> SplitContactsIntoGroups_CallsAndCrunches(List<CommunicationWithContact_Call> callFromContactList, List<CommunicationWithContact_Crunch> incomingCrunches, List<CommunicationWithContact_Crunch> outGoingCrunches)
		{
			// The converted crunches are added to the list passed in, so the caller's call list
			// grows by both crunch lists.
			var resultContacts = new Dictionary<string, List<CommunicationWithContact_Call>>();
			////Convert CommunicationWithContact_Crunch To CommunicationWithContact_Call
			foreach(CommunicationWithContact_Crunch crunch in incomingCrunches) 
			{
				// A crunch becomes a call entry that carries only its start time, the contact's
				// normalized number and a CallType string naming its direction.
				CommunicationWithContact_Call c = new CommunicationWithContact_Call{CallDateTime = crunch.Crunch.DateStarted, CallType="incomingCrunch",PhoneNum=crunch.Contact.NormalizedPhoneNum};
				callFromContactList.Add(c);
			}
			foreach(CommunicationWithContact_Crunch crunch in outGoingCrunches) 
			{
				CommunicationWithContact_Call c = new CommunicationWithContact_Call{CallDateTime = crunch.Crunch.DateStarted, CallType="outGoingCrunch",  PhoneNum=crunch.Contact.NormalizedPhoneNum};
				callFromContactList.Add(c);
			}


			// Newest first, so each day's list below fills in descending time order.
			callFromContactList = callFromContactList.OrderByDescending(s => s.CallDateTime).ToList(); 

			foreach (CommunicationWithContact_Call callFromContact in callFromContactList) 
			{
				DateTime CallDateTime = callFromContact.CallDateTime;
				string Key;
				// Days are compared through their short date strings, so only the calendar day
				// counts and the time of day is ignored.
				if(CallDateTime.ToShortDateString() == DateTime.Now.Date.ToShortDateString()) {
					Key = Android.App.Application.Context.Resources.GetString( Resource.String.Today );
				}
				else if(CallDateTime.ToShortDateString() == DateTime.Now.Date.AddDays(-1).ToShortDateString()) {
					Key = Android.App.Application.Context.Resources.GetString( Resource.String.Yesterday );
				}
				else {
					// Older entries are keyed by day and month only, so the same day and month in
					// different years share one group.
					Key = CallDateTime.ToString("dd/MM");
				}

				// A group is created the first time its key appears and later entries of that day
				// are appended to it.
				if (!resultContacts.ContainsKey (Key)) {
					resultContacts.Add (Key, new List<CommunicationWithContact_Call>{ callFromContact });
				} else {
					resultContacts [Key].Add (callFromContact);
				}
			}
			return resultContacts;
		}

		public static Dictionary<string, List<CommunicationWithContact>> SplitContactsAndCrunchesAdapterIntoGroupsByType(Context context, List<CommunicationWithContact> contactsList)
		{
			var tmpCommunicationWithContactList= new List<CommunicationWithContact>  ();

			tmpCommunicationWithContactList.Clear();
			// Null entries are skipped, and each remaining one is copied with only its contact,
			// connection type and time, so sorting never reorders the caller's list.
			foreach(CommunicationWithContact contactComm in contactsList){
				if (contactComm == null)
					continue;
				CommunicationWithContact tmpadded = new CommunicationWithContact {contact=contactComm.contact , connectionType=contactComm.connectionType, timeOfConnection = contactComm.timeOfConnection};
				tmpCommunicationWithContactList.Add (tmpadded);
			}

			tmpCommunicationWithContactList = tmpCommunicationWithContactList.OrderByDescending(s => s.timeOfConnection).ToList();

			Dictionary<string, List<CommunicationWithContact>> resultContacts = null;

			ContactsSplitterIntoGroups_ByDate contactsSplitter = new ContactsSplitterIntoGroups_ByDate();
			resultContacts = contactsSplitter.SplitContactsAndCrunchesAdapterIntoGroups(context, tmpCommunicationWithContactList);

			return resultContacts;
		}

	}
}
