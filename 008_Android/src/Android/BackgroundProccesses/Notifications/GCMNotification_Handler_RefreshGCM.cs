/*
 * Asks the registration logic to refresh the push registration code silently, passing true as its
 * flag. This handler does not catch exceptions itself, so any failure reaches the intent service's
 * catch.
 */
using Android.Content;
using WelvaFen.Logics.Registration;

using WelvaFen.Helpers;

namespace WelvaFen.Notifications
{
	class GCMNotification_Handler_RefreshGCM : GCMNotification_BaseHandler
	{
		//*****************************************
		private const string TAG = "GCMNotification_Handler_RefreshGCM";
		//*****************************************

		public GCMNotification_Handler_RefreshGCM(Context context, Intent intent) : base(context, intent)
		{
		}

		public override void Handle()
		{
			Logger.i(TAG, "Handle Started");
				
			GCMNotificationsLogics.RefreshGcmCodeIfNeeded_Silently(this.m_Context, true);
			Logger.i(TAG, "Handle Finished");
		}
	}
}
