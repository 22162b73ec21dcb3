using System;
using Java.Util.Concurrent;
using Android.Content;
using Android.Database;
using Android.Net;
using WelvaFen.Helpers;

namespace WelvaFen.Logics.Calendar
{
	public class ChangesInCalendarsEvents_Observer : ContentObserver
	{
		private Context m_Context;
		private string TAG = "ChangesInCalendarsEvents_Observer";
		private bool isWaiting;

		public ChangesInCalendarsEvents_Observer (Context context) : base ((Android.OS.Handler)null)
		{
			this.m_Context = context;
		}

		public override void OnChange (bool selfChange)
		{
			Logger.i (TAG, "OnChange 1 Started");

			this.OnChange (selfChange, null);

			Logger.i (TAG, "OnChange 1 Finished");
		}
			
		public override void OnChange (bool selfChange, Android.Net.Uri uri)
		{
			Logger.i (TAG, "OnChange 2 Started");

			if (!this.isWaiting) {
				this.isWaiting = true;
				CalendarLogics.ReSyncCalendarEventsIfNeeded (this.m_Context, null);

				IScheduledExecutorService scheduler = Executors.NewSingleThreadScheduledExecutor ();
				ScheduleReSyncCalendarEvents task = new ScheduleReSyncCalendarEvents (this.m_Context, this);
				scheduler.Schedule (task, 1, TimeUnit.Minutes);
				scheduler.Shutdown ();
			}

			Logger.i (TAG, "OnChange 2 Finished");
		}

		public void RunScheduler ()
		{
			Logger.i (TAG, "RunScheduler Started");
			this.isWaiting = false;
			Logger.i (TAG, "RunScheduler Finished");
		}
	}
}
