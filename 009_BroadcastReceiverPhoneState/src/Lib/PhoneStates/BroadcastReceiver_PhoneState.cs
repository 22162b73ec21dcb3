/*
 * Receives ringer, call-state, boot, shutdown, battery, power, outgoing-call and package-replaced
 * broadcasts. For a registered user, it asks the factory for the handler that matches the intent's
 * action and runs that handler at once. Exceptions from the handler are logged and sent as handled
 * reports, so they do not leave OnReceive.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using WelvaFen.Helpers;
using WelvaFen.Logics.MyProfile;

namespace WelvaFen.PhoneState
{
    [IntentFilter(new[] { AudioManager.RingerModeChangedAction,
                          Android.Telephony.TelephonyManager.ActionPhoneStateChanged, 
                          Android.Content.Intent.ActionBootCompleted,
                          Android.Content.Intent.ActionShutdown,
                          Android.Content.Intent.ActionBatteryOkay,
                          Android.Content.Intent.ActionBatteryLow,
                          Android.Content.Intent.ActionPowerConnected,
                          Android.Content.Intent.ActionPowerDisconnected,
                          Android.Content.Intent.ActionNewOutgoingCall,
                          Android.Content.Intent.ActionMyPackageReplaced})]

    [BroadcastReceiver()]
    class BroadcastReceiver_PhoneState : BroadcastReceiver
    {
        private static String TAG = "BroadcastReceiver_PhoneState";

        public override void OnReceive(Context context, Intent intent)
        {
            Logger.i(TAG, "OnReceive Started");
            // Initialized outside the try so the catch block can send reports through it; a
            // failure in this call is not caught.
            Raygun.Init(context.Resources.GetString(Resource.String.RAYGUN_KEY));

            try
            {
                if (intent != null && UserUtils.User != null && UserUtils.IsRegistered())
                {
                    Logger.i(TAG, "OnReceive: ReceivedPhoneState " + intent.Action);
                    // The number is read directly from UserUtils.User.PhoneNumber, which the guard
                    // above has already checked for null.
                    Raygun.SetCurrentPhoneNumber(UserUtils.User.PhoneNumber);
                    BroadcastReceiver_PhoneState_HandlersFactory.GetStatesHandler(context, intent).Handle();
                }
            }
            catch (System.Exception e)
            {
                Logger.e(TAG, "OnReceive Failed", e);
                Raygun.SendHandledException(e);
            }

            Logger.i(TAG, "OnReceive Finished");
        }
    }
}
