/*
 * Maps a broadcast's action string to the phone-state handler that should process it and returns
 * that handler for the caller to run.
 */
using System;
using Android.Content;
using Android.Media;
using WelvaFen.Helpers;


namespace WelvaFen.PhoneState
{
    public class BroadcastReceiver_PhoneState_HandlersFactory
    {
        private static String TAG = "BroadcastReceiver_PhoneState_HandlersFactory";

        public static BroadcastReceiver_PhoneState_BaseHandler GetStatesHandler(Context context, Intent intent)
        {
            Logger.i(TAG, "GetStatesHandler Started");

            BroadcastReceiver_PhoneState_BaseHandler handler = null;
            // A C# switch on a null Action matches no case and falls to default, so a null action
            // also gets the null handler; the intent itself must be non-null.
            switch (intent.Action)
            {
                case Android.Telephony.TelephonyManager.ActionPhoneStateChanged:
                    handler = new BroadcastReceiver_PhoneState_ConversationHandler(context, intent);
                    break;
                case Android.Content.Intent.ActionShutdown:
                // The QUICKBOOT_POWEROFF and QUICKBOOT_POWERON literals are matched along with the
                // standard shutdown and boot actions and go to the same handlers.
                case "android.intent.action.QUICKBOOT_POWEROFF":
                    handler = new BroadcastReceiver_PhoneState_ShutDownHandler(context, intent);
                    break;
                case Android.Content.Intent.ActionBootCompleted:
                case "android.intent.action.QUICKBOOT_POWERON":
                    handler = new BroadcastReceiver_PhoneState_BootCompletedHandler(context, intent);
                    break;
                case AudioManager.RingerModeChangedAction:
                    handler = new BroadcastReceiver_PhoneState_RingerModeHandler(context, intent);
                    break;
                case Android.Content.Intent.ActionBatteryOkay:
                case Android.Content.Intent.ActionBatteryLow:
                    // Both battery actions share one handler, which tells them apart by comparing
                    // the action.
                    handler = new BroadcastReceiver_PhoneState_BatteryHandler(context, intent);
                    break;
                case Android.Content.Intent.ActionPowerConnected:
                case Android.Content.Intent.ActionPowerDisconnected:
                    // Power connect and disconnect also share one handler.
                    handler = new BroadcastReceiver_PhoneState_PowerConnectedHandler(context, intent);
                    break;
                case Android.Content.Intent.ActionNewOutgoingCall:
                    // Outgoing calls go to the popup handler, not to the conversation handler used
                    // for call-state changes.
                    handler = new BroadcastReceiver_PhoneState_PopupHandler(context, intent);
                    break;
                case Android.Content.Intent.ActionMyPackageReplaced:
                    handler = new BroadcastReceiver_PhoneState_ActionMyPackageReplacedHandler(context, intent);
                    break;
                case Android.Content.Intent.ActionTimezoneChanged:
                    handler = new BroadcastReceiver_PhoneState_TimeZoneChangedHandler(context, intent);
                    break;
                default:
                    // Every path assigns a new handler, so the result is never null and callers
                    // call Handle on it directly.
                    handler = new BroadcastReceiver_PhoneState_NullHandler(context, intent);
                    break;
            }

            Logger.i(TAG, "GetStatesHandler Finished");

            return handler;
        }
    }
}
