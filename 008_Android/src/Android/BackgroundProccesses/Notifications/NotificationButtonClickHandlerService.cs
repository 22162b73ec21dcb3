/*
 * Service started from notification buttons. It reads the notification id and button type from the
 * intent, applies the button's effect and then cancels that notification. Only DontShowAgain
 * changes state, turning off the tutorial's contact-updated prompt; the crunch and dismiss buttons
 * just cancel.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using WelvaFen.Logics.ApplicationTutorial;

using WelvaFen.PhoneState;

using WelvaFen.Logics.MyProfile;

using WelvaFen.Analytics;

using WelvaFen.Helpers;

using WelvaFen.Logics.Contacts;

namespace WelvaFen.Notifications
{
	[Service]
	public class NotificationButtonClickHandlerService : Service
	{
		//**********************************************
		private const string TAG = "NotificationButtonClickHandlerService";
		//**********************************************
		public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
		{
			Logger.i(TAG, "OnStartCommand Started");

			// A missing id reads as 0, so notification 0 is cancelled. A null or unknown button
			// type matches no case and only cancels.
			int notificationId = intent.GetIntExtra("notificationId",0);
			string buttonType = intent.GetStringExtra("buttonType");
			
			switch (buttonType)
			{
			case "CrunchFromNotification":
				break;
			case "DontShowAgain":
				var logic = ApplicationTutorialLogics.GetInstance();
				logic.SetIsContactUpdatedNeeded(false);
				break;
			case "dismissNotification":
				break;
			}
			RemoveNotification(notificationId);

			Logger.i(TAG, "OnStartCommand Finished");
			// NotSticky means the system does not restart the service to redeliver this command if
			// it is killed.
			return StartCommandResult.NotSticky;
		}
		
		private void RemoveNotification(int notificationId)
		{
			Logger.i(TAG, "RemoveNotification Started");
			NotificationManager notificationManager = (NotificationManager) GetSystemService(Context.NotificationService);
			notificationManager.Cancel(notificationId);
			Logger.i(TAG, "RemoveNotification Finished");
		}
		
		public override IBinder OnBind(Intent intent)
		{
			return null;
		}
	}
}
