/*
 * Reports analytics for a call pop-up from an Android service. Initialize stores the service, the
 * shared key and the tracker in static fields, and each other method logs its start and finish
 * around one report under the "CallPopUp" name: either a screen view or an event.
 */
using Android.App;
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
	public class Analytics_Popup : Analytics_Base
	{
		public const string TAG = "Analytics_Popup";

		private const string CallPopUpName = "CallPopUp";

		
		private static Service _service;


		public static void Initialize(Service service)
		{
			Logger.i(TAG, "Initialize Started");

			// The key is created only on the first call; later calls keep the existing MsKey.
			MsKey = MsKey ?? CreateAnalyticsKey(service);

			_service = service;
			
			// Unlike the key, the tracker is replaced on every call.
			s_Tracker = GoogleAnalyticsHelper.GetTracker(service);
			
			Logger.i(TAG, "Initialize Finished");
		}
		
		public static void TrackScreen()
		{
			Logger.i(TAG, "TrackScreen Started");

			SetScreenNameAndSendAppView(CallPopUpName);

			Logger.i(TAG, "TrackScreen Finished");
		}

		public static void AutoOpen()
		{
			Logger.i(TAG, "AutoOpen Started");

			// Event actions follow a "Source:Action" pattern, here "Auto" for pop-up behaviour not
			// triggered by a button.
			SendEvent(CallPopUpName, "Auto:Open");

			Logger.i(TAG, "AutoOpen Finished");
		}

		public static void AutoCrunchOffered()
		{
			Logger.i(TAG, "AutoCrunchOffered Started");

			SendEvent(CallPopUpName, "Auto:CrunchOffered");

			Logger.i(TAG, "AutoCrunchOffered Finished");
		}

		public static void ButtonClose()
		{
			Logger.i(TAG, "ButtonClose Started");

			SendEvent(CallPopUpName, "Button:Close");

			Logger.i(TAG, "ButtonClose Finished");
		}

		public static void EnterContactDetailsFromPopUp()
		{
			Logger.i(TAG, "EnterContactDetailsFromPopUp Started");

			SendEvent(CallPopUpName, "Button:Contact_Page_Enter");

			Logger.i(TAG, "EnterContactDetailsFromPopUp Finished");
		}

	}
}
