using System;
using System.Collections.Generic;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Text;
using Android.Text.Format;
using Android.Util;

using Java.Lang;
using Java.Text;
using Java.Util;

using WelvaFen.DB;
using WelvaFen.Helpers;

using SharedCommuncationObjects;


namespace WelvaFen.Logics.Calendar
{
	public class CalendarLogics
	{
		private const string TAG = "CalendarLogics";
		
		// hold all the calendars sent to client, including if SyncAllCalendars is checked
		public class AllAccountsHolder
		{
			public bool isSyncAllAccountsChecked = false;
			public List<CalendarAccountModel> allCalendarAccounts = null; // has values, e.g. "Meetings"
		}

		#region Get Tasks
		
		/// <summary>
		/// Gets list of all calendar accounts on device. return AllAccountsHolder object that contains 
		/// list of CalendarAccountModel (calendarID and calendarName) and the bool isSyncAllAccounts
		/// </summary>
		public static AllAccountsHolder GetAllCalendarsAccounts()
		{
			Logger.i(TAG, "GetAllCalendarsAccounts Started");
			AllAccountsHolder allAccountsHolder = new AllAccountsHolder();
			
			List<CalendarAccountModel> allCalendarAccounts = AndroidCalendar.GetAllCalendarAccounts();
			if (allCalendarAccounts == null)
				allCalendarAccounts = new List<CalendarAccountModel>();
			
			int[] calendarIDsToSync = GetSyncingCalendarsIDs();
			
			// the situations could be:
			// 1. Not syncing now
			// 2. syncing all
			// 3. syncing some
			if (calendarIDsToSync.IsNullOrEmpty())
			{
				allAccountsHolder.allCalendarAccounts = allCalendarAccounts;
				allAccountsHolder.isSyncAllAccountsChecked = false;
				Logger.i(TAG, "GetAllCalendarsAccounts Finished 1");
				return allAccountsHolder;
			}
			
			if (calendarIDsToSync.Length == 1 &&
			    calendarIDsToSync[0] == CALENDAR_ID_NOT_SYNCING_CALENDARS)
			{
				allAccountsHolder.allCalendarAccounts = allCalendarAccounts;
				allAccountsHolder.isSyncAllAccountsChecked = false;
				Logger.i(TAG, "GetAllCalendarsAccounts Finished 2");
				return allAccountsHolder;
			}
			
			if (calendarIDsToSync.Length == 1 &&
			    calendarIDsToSync[0] == CALENDAR_ID_SYNCING_ALL_CALENDARS)
			{
				allAccountsHolder.allCalendarAccounts = allCalendarAccounts;
				allAccountsHolder.isSyncAllAccountsChecked = true;
				Logger.i(TAG, "GetAllCalendarsAccounts Finished 3");
				return allAccountsHolder;
			}
			
			// syncing some
			HashMap calendarsIDsHashMap = new HashMap();
			for(int i = 0; i < calendarIDsToSync.Length; i++)
			{
				int calendarID = calendarIDsToSync[i];
				calendarsIDsHashMap.Put(calendarID, calendarID);
			}
			
			for(int i = 0; i < allCalendarAccounts.Count; i++)
			{
				CalendarAccountModel calendarAccountModel = allCalendarAccounts[i];
				int calendarID = calendarAccountModel.calendarID;
				if (calendarsIDsHashMap.ContainsKey(calendarID))
				{
					// set the isSyncedAccount
					calendarAccountModel.isSyncedAccount = true;
				}
			}
			allAccountsHolder.allCalendarAccounts = allCalendarAccounts;
			allAccountsHolder.isSyncAllAccountsChecked = false;
			Logger.i(TAG, "GetAllCalendarsAccounts Finished");
			return allAccountsHolder;
		}
		
		#endregion
		
		#region Set Tasks

		/// <summary>
		/// Get List of calendarID that are synced
		/// can be one of
		/// 1. Not syncing now (nothing saved), returned:  -1
		/// 2. syncing all, returned:  -2
		/// 3. syncing some (1, 4, 5) which means calendar id 1 and 4 and 5
		/// </summary>
		public static int[] GetSyncingCalendarsIDs()
		{
			Logger.i(TAG, "GetSyncingCalendarsIDs Started");
			
			ArrayList calendarIDsToSync = new ArrayList();
			
			string as_string = WelvaFenSharedPreferences.GetSyncingCalendars();
			if (TextUtils.IsEmpty(as_string))
				calendarIDsToSync.Add(CALENDAR_ID_NOT_SYNCING_CALENDARS);
			else
			{
				// some or all calendars are synced
				string[] calendarsIDsArr = as_string.Split(',');
				foreach(string calendarIDAsString in calendarsIDsArr)
				{
					int calendarID = Int32.Parse(calendarIDAsString);
					calendarIDsToSync.Add(calendarID);
				}
			}
			
			// convert it to int[]
			int[] calendarsIDsArray = new int[calendarIDsToSync.Size()];
			for(int i = 0; i < calendarIDsToSync.Size(); i++)
			{
				calendarsIDsArray[i] = (int) calendarIDsToSync.Get(i);
			}
			
			Logger.i(TAG, "GetSyncingCalendarsIDs Finished");
			return calendarsIDsArray;
		}
		
		/// <summary>
		/// Sets Syncing Calendars IDs
		/// can be one of these formats:
		/// 1. "" - delete from sharedpreferences
		/// 2. "-1" - not syncing
		/// 2. "-2" - syncing all
		/// 3. CalendarID1,CalendarID2,CalendarID5 - syncing some
		/// </summary>
		public static void SetSyncingCalendars(Context context, int[] calendarsIDsToSetAsSyncing, ISyncEventsOperations syncEventsOperations)
		{
			if (Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper)
			{
				System.Threading.ThreadPool.QueueUserWorkItem((object o) => {
			                                               	SetSyncingCalendarsInThread(context, 
			                                               	                            calendarsIDsToSetAsSyncing, 
			                                               	                            syncEventsOperations);
			                                               });
				return;
			}
			
			SetSyncingCalendarsInThread(context, calendarsIDsToSetAsSyncing, syncEventsOperations);
		}

		/// <summary>
		/// Sets Syncing Calendars IDs
		/// can be one of these formats:
		/// 1. "" - delete from sharedpreferences
		/// 2. "-2" - syncing all calendars
		/// 3. "-1" - not syncing now
		/// 3. CalendarID1,CalendarID2,CalendarID5 - syncing some
		/// </summary>
		private static void SetSyncingCalendarsInThread(Context context, int[] calendarsIDsToSetAsSyncing, ISyncEventsOperations syncEventsOperations)
		{
			Logger.i(TAG, "SetSyncingCalendarsInThread Started");
			
			string calendarsIDsAsString = "";
			
			if (!calendarsIDsToSetAsSyncing.IsNullOrEmpty())
			{
				for (int i = 0; i < calendarsIDsToSetAsSyncing.Length; i++)
				{
					if (!TextUtils.IsEmpty(calendarsIDsAsString))
					{
						// add comma to last calendarsIDsAsString
						calendarsIDsAsString += ",";
					}
					
					// add calendarID
					calendarsIDsAsString += calendarsIDsToSetAsSyncing[i].ToString();
				}				
			}

			// save to sharedpreferences
			WelvaFenSharedPreferences.SetSyncingCalendars(calendarsIDsAsString);
			
			// update activity that sync operation finished
			if (syncEventsOperations != null)
				syncEventsOperations.SetUnsetSyncOperationsFinished(calendarsIDsToSetAsSyncing);
			
			ReSyncCalendarEventsIfNeeded(context, syncEventsOperations);

			Logger.i(TAG, "SetSyncingCalendarsInThread Finished");
		}

		/// <summary>
		/// sync calendars like android default api does
		/// </summary>
		public static void ReSyncCalendarEventsIfNeeded(Context context, ISyncEventsOperations syncEventsOperations)
		{
			Logger.i(TAG, "ReSyncCalendarEventsIfNeeded Started");
			if (Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper)
			{
				System.Threading.ThreadPool.QueueUserWorkItem((object o) => {
			                                               	ReSyncCalendarEventsInThread(context, syncEventsOperations);
			                                               });
			}
			else
			{
				ReSyncCalendarEventsInThread(context, syncEventsOperations);
			}

			Logger.i(TAG, "ReSyncCalendarEventsIfNeeded Finished");
		}
		
		private static void ReSyncCalendarEventsInThread(Context context, ISyncEventsOperations syncEventsOperations)
		{
			Logger.i(TAG, "ReSyncCalendarEventsInThread Started");
			
			// 1. cancel all previous alarms
			CancelAllPreviousAlarms(context);
			
			// 2. get all calendars ids
			HashMap calendarEventsIDsHashMap = GetSyncingCalendarsIDsHashMap();
			
			// if not syncing now, finish here
			if (calendarEventsIDsHashMap == null)
			{
				if (syncEventsOperations != null)
					syncEventsOperations.ReSyncEventsFinished();

				// put back the text and availability from the event
				if (!TextUtils.IsEmpty(User.UserTextToSetWhenCalendarEventEnds))
				{
					SetBackToPrevState(context);
				}
				Logger.i(TAG, "ReSyncCalendarEventsInThread Finished - not syncing now");
				return;
			}

			Java.Util.Calendar calendar = Java.Util.Calendar.Instance;
			
			Time now = new Time();
			now.SetToNow();
			long nowL = now.ToMillis(false);
			
			// 3. get ALL events for next 24 hours from all Calendars
			Logger.i(TAG, "ReSyncCalendarEventsInThread 1");
			
			AlarmManager alarmManager = (AlarmManager) context.GetSystemService(Context.AlarmService);
			bool alarmEventStartFired = false;
			
			List<CalendarEvent> allEvents = AndroidCalendar.GetAllEvents24Hours();

			foreach (CalendarEvent calendarEvent in allEvents)
			{
				Logger.i(TAG, "ReSyncCalendarEventsInThread: Calendar Event:\n" + calendarEvent.ToString());
				
				if (!IsCalendarEventRelevantForSync(calendarEventsIDsHashMap, calendarEvent))
				{
					// not relevant
					continue;
				}
				
				// create new Intent for this event
				Intent intentForCalendarEventBroadcast = CreateIntentForCalendarEvent(context, calendarEvent);
				
				if (intentForCalendarEventBroadcast == null)
				{
					continue;
				}
				
				// if (eventStart < now) send to MS manual availability busy now
				if (nowL >= calendarEvent.eventStart)
				{
					// event already started - set state now
				    SetState(context, calendarEvent);
				    alarmEventStartFired = true;
				}
				else
				{
					// set alarm to manual availability busy
					PendingIntent pintent = PendingIntent.GetBroadcast(context, m_BiggestAlarmID, intentForCalendarEventBroadcast, PendingIntentFlags.UpdateCurrent);
					m_BiggestAlarmID+= 1;
					alarmManager.Set(AlarmType.RtcWakeup, calendarEvent.eventStart, pintent);
					Logger.i(TAG, "alarmManager set eventStart = " + calendarEvent.eventStart);
				}
				
				// anyway: (eventEnd) send to MS - back to previous manual availability
				// set alarm for event end
				PendingIntent pintent1 = PendingIntent.GetBroadcast(context, m_BiggestAlarmID, intentForCalendarEventBroadcast, PendingIntentFlags.UpdateCurrent);
				m_BiggestAlarmID+= 1;
				alarmManager.Set(AlarmType.RtcWakeup, calendarEvent.eventEnd, pintent1);
				Logger.i(TAG, "alarmManager set eventEnd = " + calendarEvent.eventEnd);
			}
			
			// set alarm again for all the events coming after 24 hours +
			SetAlarmForAnother24HoursToLoadNextEvents(context, alarmManager);
			
			// 4. if not one of the calendar events had yet started - put back UserText
			//    this is before the first calendar event (e.g. busy at 10:00) or no events at all.
			//    since we don't want to show availability is busy when the first event is yet to be fired
			if (!alarmEventStartFired)
			{
				// put back the text and availability from the event
				if (!TextUtils.IsEmpty(User.UserTextToSetWhenCalendarEventEnds))
				{
					SetBackToPrevState(context);
				}
			}
			
			Logger.i(TAG, "ReSyncCalendarEventsInThread Finished");
		}

		/// <summary>
		/// since android alarms fire once and then die, reload events manually every 24 hours
		/// </summary>
		/// <param name="alarmManager"></param>
		private static void SetAlarmForAnother24HoursToLoadNextEvents(Context context, AlarmManager alarmManager)
		{
			Logger.i(TAG, "SetAlarmForAnother24HoursToLoadNextEvents Started");
			
			// create new Intent for service
			Intent intentForService = new Intent(context, typeof (ReloadNextEventsNotificationBroadcastReceiver));
			intentForService.SetAction("ReloadNextEvents");
			
			// cancel previous alarm
			PendingIntent pintent = PendingIntent.GetService(context, m_ReloadNextEvents_AlarmID, intentForService, Android.App.PendingIntentFlags.CancelCurrent);
			alarmManager.Cancel(pintent);
			
			// create new Intent for receiver
			Intent intentForReceiver = new Intent(context, typeof (ReloadNextEventsNotificationBroadcastReceiver));
			intentForReceiver.SetAction("ReloadNextEvents");
			
			// set alarm again 24 hours from NOW
			PendingIntent pintent1 = PendingIntent.GetBroadcast(context, m_ReloadNextEvents_AlarmID, intentForReceiver, PendingIntentFlags.UpdateCurrent);
			
			Time now = new Time();
			now.SetToNow();
			long nowL = now.ToMillis(false);
			
			Time nowPlus24hours = new Time();
			nowPlus24hours.SetToNow();
			long _24_hoursL = Int64.Parse(System.TimeSpan.FromHours(24).TotalMilliseconds.ToString());
			
			long nowPlus24_millis = nowL + _24_hoursL;
			nowPlus24hours.Set(nowPlus24_millis);
			long nowPlus24_millis_t = nowPlus24hours.ToMillis(false);
			alarmManager.Set(AlarmType.RtcWakeup, nowPlus24_millis_t, pintent1);
			
			Logger.i(TAG, "SetAlarmForAnother24HoursToLoadNextEvents Finished");
		}
		
		/// <summary>
		/// assumes called when a new intent to sync is created.
		/// the newly created pendingIntent has the same unique ID so alarmManager will replace the older pending with newer pending.
		/// but there are cases where events are deleted which causes these to remain.
		/// this function is used to prevent this.
		/// </summary>
		/// <param name="context"></param>
		private static void CancelAllPreviousAlarms(Context context)
		{
			Logger.i(TAG, "CancelAllPreviousAlarms Started");
			AlarmManager alarmManager = (AlarmManager) context.GetSystemService(Context.AlarmService);
			Intent intent = new Intent(context, typeof (EventNotificationBroadcastReceiver));
			intent.SetAction("calendarEvent");

			try
			{
				for(int i = 0; i < m_BiggestAlarmID; i++)
				{
					PendingIntent pintent = PendingIntent.GetService(context, i, intent, Android.App.PendingIntentFlags.CancelCurrent);
					alarmManager.Cancel(pintent);
				}

				// reset m_BiggestAlarmID variable back to 0.
				m_BiggestAlarmID = 0;
			}
			catch {}
			
			Logger.i(TAG, "CancelAllPreviousAlarms Finished");
		}
		
		/// <summary>
		/// HashMap&lt;key = calendarID, value = calendarID&gt;
		/// </summary>
		/// <returns>null if not synced right now </returns>
		private static HashMap GetSyncingCalendarsIDsHashMap()
		{
			Logger.i(TAG, "GetSyncingCalendarsIDsHashMap Started");
			
			// 1. get the syncing Calendars IDs
			int[] ids = GetSyncingCalendarsIDs();
			
			if (ids.IsNullOrEmpty() ||
			   (ids.Length == 1 && ids[0] == CALENDAR_ID_NOT_SYNCING_CALENDARS))
			{
				// not syncing now
				Logger.i(TAG, "GetSyncingCalendarsIDsHashMap Finished - not syncing now");
				return null;
			}
			
			// 2. check if sync all:
			if (ids.Length == 1 && ids[0] == CALENDAR_ID_SYNCING_ALL_CALENDARS)
			{
				// sync all : get the all the calendars, and instead of the -2, put all the calendars ids
				AllAccountsHolder allAccountsHolder = GetAllCalendarsAccounts();
				int i = 0;
				ids = new int[allAccountsHolder.allCalendarAccounts.Count];
				foreach(CalendarAccountModel calendarAccountModel in allAccountsHolder.allCalendarAccounts)
				{
					ids[i] = calendarAccountModel.calendarID;
					i++;
				}
			}
			
			// 3. create the HashMap from the ids
			HashMap calendarEventsIDsHashMap = new HashMap();
			for (int i = 0; i < ids.Length; i++)
			{
				int calendarID = ids[i];
				calendarEventsIDsHashMap.Put(calendarID, calendarID);
			}
			
			Logger.i(TAG, "GetSyncingCalendarsIDsHashMap Finished");
			return calendarEventsIDsHashMap;
		}

		/// <summary>
		/// check if event should evaluated:
		/// 1. belongs to syncing calendars
		/// 2. filters are satisfied.
		/// return true if we should sync this event
		/// </summary>
		/// <param name="calendarEventsIDsHashMap"></param>
		/// <param name="calendarEvent"></param>
		/// <returns></returns>
		private static bool IsCalendarEventRelevantForSync(HashMap calendarEventsIDsHashMap, CalendarEvent calendarEvent)
		{
			Logger.i(TAG,"IsCalendarEventRelevantForSync Started");
			if (calendarEvent == null)
			{
				// not relevant
				Logger.i(TAG, "IsCalendarEventRelevantForSync Finished - no calendar event");
				return false;
			}

			if (calendarEventsIDsHashMap == null || 
			    !calendarEventsIDsHashMap.ContainsValue(Int32.Parse(calendarEvent.calendarId)))
			{
				// not syncing this calendar
				Logger.i(TAG, "IsCalendarEventRelevantForSync Finished - not syncing this calendar");
				return false;
			}

			if (WelvaFenSharedPreferences.GetCalendarShowEventsNotConfirmed() != 0)
			{
				// filter events not confirmed as well
				if (calendarEvent.myStatus == CalendarEventMyStatus.ATTENDEE_STATUS_DECLINED ||
				   calendarEvent.myStatus == CalendarEventMyStatus.ATTENDEE_STATUS_INVITED)
				{
					// not relevant - I didnt accept
					Logger.i(TAG, "IsCalendarEventRelevantForSync Finished - not syncing those I didnt accept");
					return false;
				}
			}

			if (WelvaFenSharedPreferences.GetCalendarShowEventsThatIAmFree() != 0)
			{
				// filter events that I am free as well
				if (calendarEvent.myAvailability == CalendarEventMyAvailability.free)
				{
					// not relevant - I am free in this event
					Logger.i(TAG, "IsCalendarEventRelevantForSync Finished - not syncing those I am free");
					return false;
				}
			}
			
			// skip all day events
			if (calendarEvent.eventAllDay == "1")
			{
				// not relevant - its all day event
				Logger.i(TAG, "IsCalendarEventRelevantForSync Finished - not syncing all day events");
				return false;
			}
			
			// all previous filters didnt give a negative result - we can sync this event
			Logger.i(TAG, "IsCalendarEventRelevantForSync Finished - the event is relevant");
			return true;
		}

		/// <summary>
		/// create an intent with all relevant information of the calendarEvent
		/// </summary>
		private static Intent CreateIntentForCalendarEvent(Context context, CalendarEvent calendarEvent)
		{
			Logger.i(TAG, "CreateIntentForCalendarEvent Started");
			if (calendarEvent == null)
			{
				// not relevant
				Logger.i(TAG, "CreateIntentForCalendarEvent Finished - no calendar event");
				return null;
			}

			Intent intentForCalendarEventBroadcast = new Intent(context, typeof(EventNotificationBroadcastReceiver));
			intentForCalendarEventBroadcast.SetAction("calendarEvent");
			intentForCalendarEventBroadcast.PutExtra("eventId", calendarEvent.eventId);
			intentForCalendarEventBroadcast.PutExtra("calendarId", calendarEvent.calendarId);
			intentForCalendarEventBroadcast.PutExtra("eventOrganizer", calendarEvent.eventOrganizer);
			intentForCalendarEventBroadcast.PutExtra("eventTitle", calendarEvent.eventTitle);
			intentForCalendarEventBroadcast.PutExtra("eventLocation", calendarEvent.eventLocation);
			intentForCalendarEventBroadcast.PutExtra("eventColor", calendarEvent.eventColor);
			intentForCalendarEventBroadcast.PutExtra("eventStart", calendarEvent.eventStart);
			intentForCalendarEventBroadcast.PutExtra("eventEnd", calendarEvent.eventEnd);
			intentForCalendarEventBroadcast.PutExtra("eventTimeZone", calendarEvent.eventTimeZone);
			intentForCalendarEventBroadcast.PutExtra("eventDuration", calendarEvent.eventDuration);
			intentForCalendarEventBroadcast.PutExtra("eventAllDay", calendarEvent.eventAllDay);
			intentForCalendarEventBroadcast.PutExtra("myAvailability", calendarEvent.myAvailability.ToString());
			intentForCalendarEventBroadcast.PutExtra("myStatus", calendarEvent.myStatus.ToString());
  
			Logger.i(TAG, "CreateIntentForCalendarEvent Finished");
			return intentForCalendarEventBroadcast;
		}
		
		/// <summary>
		/// set text to be "calendar event" and availability to busy
		/// </summary>
		/// <param name="context"></param>
		/// <param name="calendarEvent"></param>
		public static void SetState(Context context, CalendarEvent calendarEvent)
		{
			Logger.i(TAG, "SetState Started, calendarEvent: " + calendarEvent.eventTitle);
			
			if (calendarEvent == null)
			{
				// not relevant
				Logger.i(TAG, "SetState Finished - no calendar event");
				return;
			}

			Java.Util.Calendar calendar = Java.Util.Calendar.Instance;
			Time now = new Time();
			now.SetToNow();
			long nowAsLong = now.ToMillis(false);

			WelvaFen.Logics.MyProfile.MyProfileLogics.GetMyProfileProperties();
			
			Logger.i(TAG, "SetState, MyTime = " + nowAsLong + ", eventEndTime = " + calendarEvent.eventEnd);
			if (nowAsLong >= calendarEvent.eventEnd)
			{
				// we are already beyond the event end date
				// put back the text and availability from the event
				if (!TextUtils.IsEmpty(User.UserTextToSetWhenCalendarEventEnds))
				{
					SetBackToPrevState(context);
				}

				// dont send to MS
				Logger.i(TAG, "SetState Finished - calendar event already ended");
				return;
			}
			
			// verify we are still not in this event - if not send to MS
			if (calendarEvent.eventTitle.Equals(User.UserText))
			{
				// already in this event - finish
				Logger.i(TAG, "SetState Finished - I am already into this event");
				return;
			}
			
			// save previous userText and availability ONLY once.
			if (TextUtils.IsEmpty(User.UserTextToSetWhenCalendarEventEnds))
			{
				// save current userText if not text from calendar before
				// if user was already in event before sync started, we want to leave him in the event. 
				if (!User.IsTextFromCalendar)
				{
					// we want to save previous text only if not text from calendar
					User.UserTextToSetWhenCalendarEventEnds = User.UserText;
				}
				
				// save previous manual availability - this we always want to save
				User.AvailabilityToSetWhenCalendarEventEnds = User.Availability;
				
				// also set the IsTextFromCalendar to true
				User.IsTextFromCalendar = true;
			}

			// bulid the text with the calendar symbol
			StringBuffer calendarStringBuffer = new StringBuffer();
			calendarStringBuffer.Append(Character.ToChars(0x1F4C5));  // calendar symbol, unicode
			
			// decide whether we want to display "Calendar Event" or the event name
			if (WelvaFenSharedPreferences.GetCalendarTextToDisplay() == 0)
			{
				// display "Calendar Event"
				User.UserText = calendarStringBuffer + " " + context.Resources.GetString(Resource.String.calendar_event);
			}
			else
			{
				User.UserText = calendarStringBuffer + " " + calendarEvent.eventTitle;
			}
			
			// decide whether we want to display "available" or "busy"
			if (WelvaFenSharedPreferences.GetCalendarAvailabilityToDisplay() == 0)
			{
				User.Availability = ManualAvailabilityStateEnum.Available;
			}
			else
			{
				User.Availability = ManualAvailabilityStateEnum.Busy;
			}
			
			// Set text to manual
			User.WasTextUpdated = true;
			long userTextDateAsMillis = (calendarEvent.eventStart);
			User.UserTextDate = new DateTime(1970, 1, 1).AddMilliseconds(userTextDateAsMillis);

			// update manual availability to busy or avail
			User.IsManualAvailabilityUpdated = true;
			User.ManualAvailabilityDate = System.DateTime.Now;
			
			// update webservice
			WelvaFen.Logics.MyProfile.MyProfileLogics.SendMyFullStateToServer(context, null);
			
			Logger.i(TAG,"SetState Finished");
		}
		
		/// <summary>
		/// update Text and Availablity with theUserText and AvailabilityToSetWhenCalendarEventEnds
		/// </summary>
		private static void SetBackToPrevState(Context context)
		{
			Logger.i(TAG, "SetBackToPrevState Started");
			// put back the text and availability from the event
			User.UserText = User.UserTextToSetWhenCalendarEventEnds;
			User.UserTextToSetWhenCalendarEventEnds = "";
			User.IsTextFromCalendar = false;
			
			User.Availability = User.AvailabilityToSetWhenCalendarEventEnds;
			
			// Set text to manual
			User.WasTextUpdated = true;
			User.UserTextDate = System.DateTime.Now;

			// update manual availability to busy or avail
			User.IsManualAvailabilityUpdated = true;
			User.ManualAvailabilityDate = System.DateTime.Now;

			// update webservice
			WelvaFen.Logics.MyProfile.MyProfileLogics.SendMyFullStateToServer(context, null);
			
			Logger.i(TAG, "SetBackToPrevState Finished");
		}

		#endregion
		
		public const int CALENDAR_ID_NOT_SYNCING_CALENDARS = -1;
		
		public const int CALENDAR_ID_SYNCING_ALL_CALENDARS = -2;
		
		private static int m_BiggestAlarmID = 0;
		private static int m_ReloadNextEvents_AlarmID = 600;
	}
	
	[Android.Content.BroadcastReceiver(Exported = false)]
	[IntentFilter (new string[]{ "calendarEvent" })]
	public class EventNotificationBroadcastReceiver : BroadcastReceiver
	{
		private const string TAG = "EventNotificationBroadcastReceiver";
		
		public override void OnReceive (Context context, Intent intent)
		{
			if (Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper)
			{
				System.Threading.ThreadPool.QueueUserWorkItem((object o) => {
			                                               	OnReceiveInThread(context, intent);
			                                               });
				return;
			}
			
			OnReceiveInThread(context, intent);
		}

		public void OnReceiveInThread(Context context, Intent intent)
		{
			Logger.i(TAG, "OnReceiveInThread Started");
			try
			{
				CalendarEvent calendarEvent = new CalendarEvent();
				calendarEvent.eventId = intent.GetStringExtra("eventId");
				calendarEvent.calendarId = intent.GetStringExtra("calendarId");
				calendarEvent.eventOrganizer = intent.GetStringExtra("eventOrganizer");
				calendarEvent.eventTitle = intent.GetStringExtra("eventTitle");
				calendarEvent.eventLocation = intent.GetStringExtra("eventLocation");
				calendarEvent.eventColor = intent.GetIntExtra("eventColor", 0);
				calendarEvent.eventStart = intent.GetLongExtra("eventStart", 0);
				calendarEvent.eventEnd = intent.GetLongExtra("eventEnd", 0);
				calendarEvent.eventTimeZone = intent.GetStringExtra("eventTimeZone");
				calendarEvent.eventDuration = intent.GetStringExtra("eventDuration");
				calendarEvent.eventAllDay = intent.GetStringExtra("eventAllDay");
				calendarEvent.myAvailability = (CalendarEventMyAvailability) System.Enum.Parse(typeof(CalendarEventMyAvailability), intent.GetStringExtra("myAvailability"));
				calendarEvent.myStatus = (CalendarEventMyStatus) System.Enum.Parse(typeof(CalendarEventMyStatus), intent.GetStringExtra("myStatus"));
				
				CalendarLogics.SetState(context, calendarEvent);
			}
			catch (System.Exception e)
			{
				Logger.e(TAG, "OnReceiveInThread Failed", e);
			}

			Logger.i(TAG, "OnReceiveInThread Finished");
		}
	}
	
	[Android.Content.BroadcastReceiver(Exported = false)]
	[IntentFilter (new string[]{ "ReloadNextEvents" })]
	public class ReloadNextEventsNotificationBroadcastReceiver : BroadcastReceiver
	{
		private const string TAG = "ReloadNextEventsNotificationBroadcastReceiver";
		
		public override void OnReceive (Context context, Intent intent)
		{
			if (Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper)
			{
				System.Threading.ThreadPool.QueueUserWorkItem((object o) => {
			                                               	OnReceiveInThread(context, intent);
			                                               });
				return;
			}
			
			OnReceiveInThread(context, intent);
		}

		public void OnReceiveInThread(Context context, Intent intent)
		{
			Logger.i(TAG, "OnReceiveInThread Started");
			try
			{
				CalendarLogics.ReSyncCalendarEventsIfNeeded(context, null);
			}
			catch (System.Exception e)
			{
				Logger.e(TAG, "OnReceiveInThread Failed", e);
			}

			Logger.i(TAG, "OnReceiveInThread Finished");
		}
	}
	
	public enum CalendarEventMyAvailability
	{
		busy = 0,
		free = 1,
		tentative = 2,
	}
	
  /// <summary>
  /// tells us the status of the event for me (the current user)
  /// </summary>
	public enum CalendarEventMyStatus
	{
		/// <summary>
		/// No response from the user regarding this event
		/// </summary>
		ATTENDEE_STATUS_NONE = 0,
		
		/// <summary>
		/// The user has accepted the meeting
		/// </summary>
		ATTENDEE_STATUS_ACCEPTED = 1,
		
		/// <summary>
		/// The user has declined the meeting
		/// </summary>
		ATTENDEE_STATUS_DECLINED = 2,
		
		/// <summary>
		/// The user has been invited to the meeting
		/// </summary>
		ATTENDEE_STATUS_INVITED = 3,
		
		/// <summary>
		/// The user has tentatively accepted the meeting
		/// </summary>
		ATTENDEE_STATUS_TENTATIVE = 4
	}
	
	public interface ISyncEventsOperations
	{
		/// <summary>
		/// notify that sync events from settings activity finished, e.g. when user turn off sync events
		/// </summary>
		/// <param name="calendarsSetAsSyncing"></param>
		void SetUnsetSyncOperationsFinished(int[] calendarsSetAsSyncing);
		
		/// <summary>
		/// notify that re-sync of calendars finished!
		/// </summary>
		void ReSyncEventsFinished();
	}
}
