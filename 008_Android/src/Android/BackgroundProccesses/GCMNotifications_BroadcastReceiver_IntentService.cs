/*
 * Handles each delivered push intent on a background worker while holding a partial wake lock, so
 * the CPU stays on until handling ends. The receiver calls RunIntentInService, which creates one
 * shared wake lock on first use, acquires it and redirects the same intent to this service.
 * OnHandleIntent routes the intent and releases the lock in its finally block, so each Acquire is
 * paired with one Release. Only RECEIVE actions reach the handler factory. Other actions, such as
 * retry, just release the lock.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using System.Linq;
using WelvaFen.Notifications;
using WelvaFen.Helpers;
using Java.Lang;

namespace WelvaFen
{
	[Service]
	public class GCMNotifications_BroadcastReceiver_IntentService : IntentService
	{
		private const string TAG = "GCMNotifications_BroadcastReceiver_IntentService";
		/// <summary>
		/// Guards creating and releasing the shared wake lock. The lock is static because the
		/// receiver calls in before any service instance exists.
		/// </summary>
		private static object @LOCK = new object();
		private static PowerManager.WakeLock sWakeLock;

	    private const string RECEIVE = "com.google.android.c2dm.intent.RECEIVE";

		public static void RunIntentInService(Context context, Intent intent)
		{
			Logger.i(TAG, "RunIntentInService Started");
			lock (GCMNotifications_BroadcastReceiver_IntentService.LOCK)
			{
				if(sWakeLock == null)
				{
					// This is called from BroadcastReceiver, there is no init/deinit of GCMIntentService instance.
					PowerManager pm = PowerManager.FromContext(context);
					sWakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "My WakeLock Tag");
				}
			}
			sWakeLock.Acquire();

			// Points the received intent at this service, so its action and extras arrive
			// unchanged in OnHandleIntent.
			intent.SetClass(context, typeof(GCMNotifications_BroadcastReceiver_IntentService));
			context.StartService (intent);
			Logger.i(TAG, "RunIntentInService Finished");
		}
		
		protected override void OnHandleIntent(Intent intent)
		{
			Logger.i(TAG, "OnHandleIntent Started");
			try
			{
				RouteByIntent(intent);
			}
			catch (System.Exception e)
			{
				Logger.e(TAG, "OnHandleIntent Failed", e);
				Raygun.SendHandledException(e);
			}
			finally
			{
				lock (LOCK)
				{
				    if (sWakeLock != null) 
					{
						sWakeLock.Release();
					}
				}
			}
			Logger.i(TAG, "OnHandleIntent Finished");
		}
		
		private void RouteByIntent(Intent intent)
		{
			Logger.i(TAG, "RouteByIntent Started");
			Context context = ApplicationContext;
			
			if (intent.Action.Equals(RECEIVE))
			{		
				HandleMessage(context, intent);
			}
			Logger.i(TAG, "RouteByIntent Finished");
		}

		private void HandleMessage(Context context, Intent intent)
		{
			Logger.i(TAG, "HandleMessage Started");
			GCMNotification_BaseHandler handler = GCMNotifications_BroadcastReceiver_HandlersFactory.GetNotificationHandler(context, intent);
			
			// A null handler means the message type could not be read, so the message is dropped.
			if (handler != null)
			{
				handler.Handle();
			}
			Logger.i(TAG, "HandleMessage Finished");
		}
	}
}
