using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Text.Format;
using Java.Util;
using Android.Net;

using WelvaFen.Helpers;


namespace WelvaFen.Logics.Calendar
{
	public class CalendarEvent : Java.Lang.Object
	{ 
		public string eventId { get; set; }
		public string calendarId { get; set; }
		public string eventOrganizer { get; set; }
		public string eventTitle { get; set; }
		public string eventLocation { get; set; }
		public int eventColor { get; set; }
		public long eventStart { get; set; }
		public long eventEnd { get; set; }
		public string eventTimeZone { get; set; }
		public string eventDuration { get; set; }
		public string eventAllDay { get; set; }
		public CalendarEventMyAvailability myAvailability { get; set; }
		public CalendarEventMyStatus myStatus { get; set; }

		public override string ToString ()
		{
			return "Event ID: " + this.eventId
			+ "\nCalendar ID: " + this.calendarId 
			+ "\nEvent Organizer: " + this.eventOrganizer 
			+ "\nEvent Title: " + this.eventTitle
			+ "\nEvent Locaton: " + this.eventLocation 
			+ "\nEvent Color: " + this.eventColor 
			+ "\nEvent Start: " + this.eventStart 
			+ "\nEvent End: " + this.eventEnd
			+ "\nEvent Time Zone: " + this.eventTimeZone
			+ "\nEvent Duration: " + this.eventDuration 
			+ "\nEvent All Day: " + this.eventAllDay
			+ "\nEvent My Availablility: " + this.myAvailability.ToString()
			+ "\nEvent My Status: " + this.myStatus.ToString();
		}
	}

	[Service]
	public class ChangesInCalendarsInstances_Observer_Service : Service
	{
		ChangesInCalendarsEvents_Observer observer;
		private string TAG = "ChangesInCalendarsInstances_Observer_Service";

		[return: GeneratedEnum]
		public override StartCommandResult OnStartCommand (Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
		{
			Logger.i (TAG, "OnStartCommand Started");

			Time now = new Time ();
			now.SetToNow ();
			long startTime = now.ToMillis (false);
			Time myTimeLater = new Time ();
			myTimeLater.SetToNow ();
			myTimeLater.Set (startTime + 86400L);
			long endTime = myTimeLater.ToMillis (false);

			this.observer = new ChangesInCalendarsEvents_Observer (this);
			Android.Net.Uri queryUri = Android.Net.Uri.Parse (
				"content://com.android.calendar/instances/when/"
				+ startTime + "/" + endTime);
			this.ContentResolver.RegisterContentObserver (queryUri, true, this.observer);

			Logger.i (TAG, "OnStartCommand Finished");

			return StartCommandResult.Sticky;
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			this.ContentResolver.UnregisterContentObserver (this.observer);
		}

		public override IBinder OnBind (Intent intent)
		{
			return null;
		}
	}

	public class AndroidCalendar
	{
		const string TAG = "AndroidCalendar";

		public static List<CalendarAccountModel> GetAllCalendarAccounts ()
		{
			Logger.i (TAG, "GetAllCalendarAccounts Started");

			List<string> Accountlist = new List<string> ();
			List<CalendarAccountModel> CalendarAccounts = new List<CalendarAccountModel> ();

			global::Android.Net.Uri calendarUri = CalendarContract.Calendars.ContentUri;
			string[] calendarFields =
			{
				CalendarContract.Calendars.InterfaceConsts.Id,
				CalendarContract.Calendars.InterfaceConsts.AccountType,
				CalendarContract.Calendars.InterfaceConsts.AccountName,
				CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName,
				CalendarContract.Calendars.InterfaceConsts.CalendarColor,
			};
			string calendarSort = CalendarContract.Calendars.InterfaceConsts.AccountName + " ASC";
			ICursor calendarCursor = global::Android.App.Application.Context.ContentResolver.Query (
				calendarUri,
				calendarFields,
				null,
				null,
				calendarSort); // return all calender

			try {
				if (calendarCursor != null) {
					while (calendarCursor.MoveToNext ()) {
						int calendarId = calendarCursor.GetInt (0);
						string calendarType = calendarCursor.GetString (1);
						string calendarName = calendarCursor.GetString (2);
						string displayName = calendarCursor.GetString (3);
						int calendarColor = calendarCursor.GetInt (4);

						// Store it to the list for adding to drop down.
						CalendarAccountModel model = new CalendarAccountModel {
							calendarID = calendarId,
							calendarType = calendarType,
							calendarName = calendarName, 
							displayName = displayName,
							calendarColor = calendarColor
						};

						Accountlist.Add (model.calendarName);
						CalendarAccounts.Add (model);
					}
				}
			} catch (Exception e) {
				Logger.e (TAG, "GetAllCalendarAccounts Failed", e);
				Raygun.SendHandledException (e);
			} finally {
				if (calendarCursor != null) {
					calendarCursor.Close ();
				}
			}

			Logger.i (TAG, "GetAllCalendarAccounts Finished");

			return CalendarAccounts;
		}

		// Count all calendar accounts.
		public static int CountAllCalendarAccounts ()
		{
			Logger.i (TAG, "CountAllCalendarAccounts Started");

			int count = 0;
			global::Android.Net.Uri calendarUri = CalendarContract.Calendars.ContentUri;
			string[] calendarFields = {
				CalendarContract.Calendars.InterfaceConsts.Id,
			};
			ICursor calendarCursor = global::Android.App.Application.Context.ContentResolver.Query (
				calendarUri,
				calendarFields, 
				null, 
				null,
				null); // Count all calender

			try {
				if (calendarCursor != null) {
					count = calendarCursor.Count;
				}
			} catch (Exception e) {
                Logger.e(TAG, "CountAllCalendarAccounts Failed", e);
				Raygun.SendHandledException (e);
			} finally {
				if (calendarCursor != null) {
					calendarCursor.Close ();
				}
			}

			Logger.i (TAG, "CountAllCalendarAccounts Finished");

			return count;
		}

		public static List<CalendarEvent> GetAllEvents24Hours ()
		{
			Logger.i (TAG, "GetAllEvents24Hours Started");

			List<CalendarEvent> CalendarEvents = new List<CalendarEvent> ();

			// Get now time.
			Time myTime = new Time ();
			myTime.SetToNow ();
			long startTime = myTime.ToMillis (false);

			// Get 1day(24hours) later.
			long openTime = myTime.ToMillis (false);
			long timeDuration = long.Parse (TimeSpan.FromHours (24d).TotalMilliseconds.ToString ());//Convert 24hours to milliseconds
			myTime.Set (openTime + timeDuration);
			long endTime = myTime.ToMillis (false);

			Android.Net.Uri.Builder builder = CalendarContract.Instances.ContentUri.BuildUpon ();
			ContentUris.AppendId (builder, startTime);
			ContentUris.AppendId (builder, endTime);
			global::Android.Net.Uri queryUri = builder.Build ();
			string[] eventFields = {
				CalendarContract.Events.InterfaceConsts.OwnerAccount,
				CalendarContract.Events.InterfaceConsts.CalendarId,
				CalendarContract.Events.InterfaceConsts.Availability,
				CalendarContract.Events.InterfaceConsts.Dtstart,
				CalendarContract.Events.InterfaceConsts.Dtend,
				CalendarContract.Events.InterfaceConsts.Organizer,
				CalendarContract.Events.InterfaceConsts.EventLocation,
				CalendarContract.Events.InterfaceConsts.Title,
				CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName,
				CalendarContract.Events.InterfaceConsts.CalendarTimezone,
				CalendarContract.Events.InterfaceConsts.Duration,
				CalendarContract.Events.InterfaceConsts.EventTimezone,
				CalendarContract.Events.InterfaceConsts.Id,
				CalendarContract.Events.InterfaceConsts.SelfAttendeeStatus,
				CalendarContract.Events.InterfaceConsts.Visible,
				CalendarContract.Events.InterfaceConsts.AllDay,
				CalendarContract.Instances.End,
				CalendarContract.Instances.Begin
			};
			string eventSort = CalendarContract.Instances.Begin + " ASC"; 
			ICursor eventCursor = global::Android.App.Application.Context.ContentResolver.Query (
				queryUri,
				eventFields,
				null,
				null,
				eventSort); // Return all events order by event start

			try {
				if (eventCursor != null) {
					while (eventCursor.MoveToNext ()) {
						string eventOwner = eventCursor.GetString (0);
						string calendarId = eventCursor.GetString (1);
						string myAvailability = eventCursor.GetString (2);
						string eventOrganizer = eventCursor.GetString (5);
						string eventLocation = eventCursor.GetString (6);
						string eventTitle = eventCursor.GetString (7);
						string eventTimeZone = eventCursor.GetString (11);
						string eventDuration = eventCursor.GetString (10);
						string eventId = eventCursor.GetString (12);
						string myStatus = eventCursor.GetString (13);
						string allDay = eventCursor.GetString (15);
						string eventEnd = eventCursor.GetString (16);
						string eventStart = eventCursor.GetString (17);

						long lEventStart = 0;
						if (eventStart != null) {
							Date dEventStart = new Date (long.Parse (eventStart));
							lEventStart = dEventStart.Time;
						}

						long lEventEnd = 0;
						if (eventEnd != null) {
							Date dEventEnd = new Date (long.Parse (eventEnd));
							lEventEnd = dEventEnd.Time;
						}

						// Store it to the modal class.
						CalendarEvent model = new CalendarEvent {
							eventLocation = string.IsNullOrEmpty (eventLocation) ? string.Empty : eventLocation,
							calendarId = calendarId,
							myAvailability = (CalendarEventMyAvailability)(string.IsNullOrEmpty (myAvailability) ? 1 : int.Parse (myAvailability)),
							eventStart = lEventStart,
							eventEnd = lEventEnd,
							eventOrganizer = string.IsNullOrEmpty (eventOrganizer) ? string.Empty : eventOrganizer, 
							eventTitle = string.IsNullOrEmpty (eventTitle) ? string.Empty : eventTitle, 
							eventDuration = eventDuration,
							eventId = eventId,
							eventTimeZone = eventTimeZone,
							eventAllDay = allDay,
							myStatus = (CalendarEventMyStatus)(string.IsNullOrEmpty (myStatus) ? 0 : int.Parse (myStatus))
						};

						CalendarEvents.Add (model);
					}
				}
			} catch (Exception e) {
				Logger.e (TAG, "GetAllEvents24Hours Failed", e);
				Raygun.SendHandledException (e);
			} finally {
				if (eventCursor != null) {
					eventCursor.Close ();
				}
			}

			Logger.i (TAG, "GetAllEvents24Hours Finished");

			return CalendarEvents;
		}
	}

	public class CalendarAccountModel
	{
		public int calendarID;
		public string calendarName;
		public string displayName;
		public string calendarType; // Declared if the account is belonged to google.
		public int calendarColor;
		public bool isSyncedAccount;
		public bool isAllAccounts;
		public bool isSpecialItem;
	}
}
