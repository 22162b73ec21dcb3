using System;
using Android.Content;
using WelvaFen.Helpers;

namespace WelvaFen.Logics.Calendar
{
	public class ScheduleReSyncCalendarEvents : Java.Lang.Object, Java.Lang.IRunnable
	{
		private Context m_Context;
		private string TAG = "ScheduleReSyncCalendarEvents";
		private ChangesInCalendarsEvents_Observer m_ChangesInCalendarsEvents_Observer;

		public ScheduleReSyncCalendarEvents (Context context, ChangesInCalendarsEvents_Observer changesInCalendarsEvents_Observer)
		{
			Logger.i (TAG, "ScheduleReSyncCalendarEvents Started");
			this.m_Context = context;
			this.m_ChangesInCalendarsEvents_Observer = changesInCalendarsEvents_Observer;
			Logger.i (TAG, "ScheduleReSyncCalendarEvents Finished");
		}

		public void Run ()
		{
			Logger.i (TAG, "Run Started");
			this.m_ChangesInCalendarsEvents_Observer.RunScheduler ();
			Logger.i (TAG, "Run Finished");
		}
	}
}
