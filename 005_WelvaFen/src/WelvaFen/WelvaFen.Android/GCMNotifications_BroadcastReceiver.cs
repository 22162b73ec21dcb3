using Android.App;
using Android.Content;
using WelvaFen.Notifications;

namespace WelvaFen
{
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new[] { "welvaFen.welvaFen" })]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new[] { "welvaFen.welvaFen" })]
    [IntentFilter(new[] { "com.google.android.gcm.intent.RETRY" }, Categories = new[] { "welvaFen.welvaFen" })]
    public class GCMNotifications_BroadcastReceiver : BroadcastReceiver
    {
        private const string TAG = "PushHandlerBroadcastReceiver";

        public override void OnReceive(Context context, Intent intent)
        {

            GCMNotifications_BroadcastReceiver_IntentService.RunIntentInService(context, intent);
            SetResult(Result.Ok, null, null);
        }
    }
}
