/*
 * Sends the token from the intent's message extra to the server through the global access layer.
 * If the extra is missing, the null token is still passed on. Failures are logged and reported.
 */
using Android.Content;

using WelvaFen.Helpers;

namespace WelvaFen.Notifications
{
	class GCMNotification_Handler_TokenUpdated : GCMNotification_BaseHandler
	{
		//*************************************
		private const string TAG = "GCMNotification_Handler_TokenUpdated";
		//*************************************

		public GCMNotification_Handler_TokenUpdated(Context context, Intent intent) : base(context, intent)
		{
		}

		public override void Handle()
		{
			Logger.i(TAG, "Handle Started");
			try
			{
				string token = m_Intent.GetStringExtra("message");

				Global.ServerAccessLayer.WelvaFenServer.UpdateToken(token);
			}
			catch (System.Exception e)
			{
				Logger.e(TAG, "Handle Failed", e);
				Raygun.SendHandledException(e);
			}
			Logger.i(TAG, "Handle Finished");	
		}
	}
}
