using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Net;
using Android.Runtime;
using WelvaFen.Helpers;

namespace WelvaFen.Logics.Calendar
{
	[Service]
	public class ChangesInCalendarsEvents_Observer_Service : Service
	{
		ChangesInCalendarsEvents_Observer observer;
		private string TAG = "ChangesInCalendarsEvents_Observer_Service";

		[return: GeneratedEnum]
		public override StartCommandResult OnStartCommand (Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
		{
			Logger.i (TAG, "OnStartCommand Started");

			this.observer = new ChangesInCalendarsEvents_Observer (this);
			Android.Net.Uri queryUri = CalendarContract.Events.ContentUri;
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
}
