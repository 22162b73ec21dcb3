/*
 * Converts a connectivity broadcast into a start request for
 * IntentService_ConnectivityStateChanged, carrying a single connected flag under that service's
 * IsConnected key.
 */
using Android.Content;
using WelvaFen.Helpers;

namespace WelvaFen.PhoneState
{
    internal class BroadcastReceiver_PhoneState_ConnectivityHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        readonly static string TAG = "BroadcastReceiver_PhoneState_ConnectivityHandler";

        public BroadcastReceiver_PhoneState_ConnectivityHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }

        public override void Handle()
        {
            Logger.i(TAG, "Handle Started");

            // The "noConnectivity" extra is true only when connectivity was lost; when the extra
            // is absent, the default false makes isConnected true.
            bool isConnected = !Intent.GetBooleanExtra("noConnectivity", false);

            Intent intentService = new Intent(m_Context, typeof(IntentService_ConnectivityStateChanged));
            intentService.PutExtra(IntentService_ConnectivityStateChanged.IsConnected, isConnected);

            m_Context.StartService(intentService);

            Logger.i(TAG, "Handle Finished");
        }
    }
}
