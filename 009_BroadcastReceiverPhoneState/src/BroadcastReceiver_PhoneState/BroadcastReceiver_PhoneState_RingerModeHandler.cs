/*
 * Starts IntentService_PhoneState_RingerMode on a ringer-mode broadcast. The service reads the
 * mode from AudioManager itself, so nothing from the broadcast is passed on.
 */
using Android.App;
using Android.Content;
using Android.Media;
using WelvaFen.Helpers;
using System;

namespace WelvaFen.PhoneState
{
    internal class BroadcastReceiver_PhoneState_RingerModeHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        readonly static string TAG = "BroadcastReceiver_PhoneState_RingerModeHandler";

        public BroadcastReceiver_PhoneState_RingerModeHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }

        public override void Handle()
        {
            Logger.i(TAG, "Handle Started");
            Intent intentService = new Intent(m_Context, typeof(IntentService_PhoneState_RingerMode));
            // Action is declared on IntentService_PhoneState_Base and reached here through a
            // subclass, so the key is "PhoneAction".
            intentService.PutExtra(IntentService_PhoneState_Conversation.Action, "RingerMode");
            m_Context.StartService(intentService);
            Logger.i(TAG, "Handle Finished");
        }
    }
}
