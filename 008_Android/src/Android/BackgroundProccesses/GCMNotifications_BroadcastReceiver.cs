/*
 * Receives push messages and retry intents that arrive under the messaging SEND permission. It
 * passes each one straight to the background intent service, because OnReceive runs on the main
 * thread and must return quickly.
 */
using Android.App;
using Android.Content;
using Android.OS;
using SharedCommuncationObjects;
using WelvaFen.Notifications;
using WelvaFen.Helpers;

namespace WelvaFen
{
	[BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
	[IntentFilter(new string[]{ "com.google.android.c2dm.intent.RECEIVE" }, Categories = new string[]{"welvaFen.welvaFen"})]
	[IntentFilter(new string[]{ "com.google.android.gcm.intent.RETRY" }, Categories = new string[]{"welvaFen.welvaFen"})]
	public class GCMNotifications_BroadcastReceiver : BroadcastReceiver
	{	
		private const string TAG = "GCMNotifications_BroadcastReceiver";

		public override void OnReceive(Context context, Intent intent)
		{
			Logger.i(TAG, "OnReceive Started");
			GCMNotifications_BroadcastReceiver_IntentService.RunIntentInService(context, intent);
		
			// Marks the ordered broadcast as handled successfully, with no result data or extras.
			SetResult(Result.Ok, null, null); 
			Logger.i(TAG, "OnReceive Finished");
		}
	}
}
