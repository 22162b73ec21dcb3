/*
 * Starts IntentService_PhoneState_TimeZoneChanged, putting the string "TimeZone" under the base
 * Action key "PhoneAction". The service takes the offset from the default Java time zone, not from
 * the broadcast.
 */
using Android.Content;
using WelvaFen.Helpers;

namespace WelvaFen.PhoneState
{
    internal class BroadcastReceiver_PhoneState_TimeZoneChangedHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        readonly static string TAG = "BroadcastReceiver_PhoneState_TimeZoneChangedHandler";

        public BroadcastReceiver_PhoneState_TimeZoneChangedHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }

        public override void Handle()
        {
            Logger.i(TAG, "Handle Started");
            Intent intentService = new Intent(m_Context, typeof(IntentService_PhoneState_TimeZoneChanged));
            intentService.PutExtra(IntentService_PhoneState_Base.Action, "TimeZone");
            m_Context.StartService(intentService);
            Logger.i(TAG, "Handle Finished");
        }
    }
}
