/*
 * Broadcast receiver that cancels a notification when its action fires. It unregisters itself once
 * the static NotificationCount drops below one. RegisterReceiver registers only while the count is
 * 0. The count is public and is never incremented in this class.
 */
using Android.Content;
using Android.App;
using WelvaFen.Helpers;

namespace WelvaFen.Notifications
{
	class NotificationCancellationReceiver<T> : BroadcastReceiver
	{
		//*******************************************
		private const string TAG = "NotificationCancellationReceiver";
		//*******************************************


		private readonly int _notificationId;

		/// <summary>
		/// Static fields in a generic class are per type argument, so each T keeps its own count.
		/// For example, at 2 a receive makes it 1 and keeps the receiver, and the next makes it 0
		/// and unregisters.
		/// </summary>
		public static int NotificationCount = 0;

		public NotificationCancellationReceiver (int notificationId)
		{
			Logger.i(TAG, "C'tor Started");
			_notificationId = notificationId;
			Logger.i(TAG, "C'tor Finished");
		} 
		
		public override void OnReceive (Context context, Intent intent)
		{
			Logger.i(TAG, "OnReceive Started");
			// The intent's notificationId extra takes precedence; the constructor id is used only
			// when that extra is absent.
			int id = intent.GetIntExtra ("notificationId", _notificationId); 
			NotificationManager notificationManager = (NotificationManager) context.GetSystemService (Context.NotificationService); 
			notificationManager.Cancel (id);

			NotificationCount--;
			try{
				if(NotificationCount < 1)
					context.UnregisterReceiver (this);
			}
			catch(System.Exception e)
			{
				Logger.e (TAG, "OnReceive Failed", e);
				Raygun.SendHandledException(e);
			}
			Logger.i(TAG, "OnReceive Finished");
		}

		public void RegisterReceiver(Context context, IntentFilter intentFilter)
		{	
			Logger.i(TAG, "RegisterReceiver Started");
			if (NotificationCount == 0)
			{
				try
				{
					context.RegisterReceiver(this, intentFilter);
				}
				catch(System.Exception){} // the receiver may already be registered and cannot be registered again
			}
			Logger.i(TAG, "RegisterReceiver Finished");
		}
	}
}
