/*
 * A handler whose Handle only writes a log line, so invoking it starts no service and changes no
 * state.
 */
using Android.Content;
using WelvaFen.Helpers;

namespace WelvaFen.PhoneState
{
    public class BroadcastReceiver_PhoneState_NullHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        readonly static string TAG = "BroadcastReceiver_PhoneState_NullHandler";

        public BroadcastReceiver_PhoneState_NullHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }

        public override void Handle()
        {
            Logger.i(TAG, "Handle Called");
        }
    }
}
