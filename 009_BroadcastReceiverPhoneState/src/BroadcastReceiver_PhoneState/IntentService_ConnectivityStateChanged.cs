/*
 * Brings state up to date on each start. It clears the server layer's faulty-connection flag. When
 * the internet is reachable, it sends the full state only if it changed, sends all pending
 * actions, and resends the time zone when the UTC offset differs from the saved one.
 */
using Android.App;
using Android.Content;
using WelvaFen.DAL;
using static WelvaFen.Global;
using WelvaFen.Helpers;
using WelvaFen.Logics.MyProfile;
using System;

namespace WelvaFen.PhoneState
{
    [Service]
    internal class IntentService_ConnectivityStateChanged : IntentService
    {
        public const string IsConnected = "IsConnected";

        readonly static string TAG = "IntentService_ConnectivityStateChanged";

        protected override void OnHandleIntent(Intent intent)
        {
            Logger.i(TAG, "OnHandleIntent Started");
            try
            {
                // Cleared before the connectivity check, so the flag is reset even when the device
                // is offline.
                Global.ServerAccessLayer.WelvaFenServer.IsFaultyConnection = false;

                Logger.i(TAG, "OnHandleIntent: ConnectivityStateService " + intent.Action);

                if (DeviceUtils.IsConnectedToInternet(this))
                {

                    FullStateSender fsSender = new FullStateSender(this);
                    fsSender.SendOnlyIfUpdated = true;
                    fsSender.SendFullState();

                    Global.PendingActions.SendAll(this, false);

                    double curTimeZoneOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours;
                    // The offset is in hours and compared with a small tolerance. A saved 2.0 and
                    // a current 3.0 differ by 1.0, so 3.0 is saved and sent; 5.5 against 5.5 sends
                    // nothing.
                    if (Math.Abs(UserUtils.GetMyTimeZone(false) - curTimeZoneOffset) > 0.0001)
                    {
                        UserUtils.SaveMyTimeZone(curTimeZoneOffset);
                        Global.ServerAccessLayer.MyFullState.SendMyTimeZoneToServer(this, curTimeZoneOffset);
                    }
                    // Sends the fixed value -100 instead of an offset while the time zone is
                    // hidden and not yet marked as updated.
                    if (UserUtils.User.IsTimeZoneHidden && !UserUtils.User.IsTimeZoneUpdated)
                    {
                        Global.ServerAccessLayer.MyFullState.SendMyTimeZoneToServer(this, -100d);
                    }
                }
            }
            catch (Exception err)
            {
                Logger.e(TAG, "OnHandleIntent Failed", err);
                Raygun.SendHandledException(err);
            }
            Logger.i(TAG, "OnHandleIntent Finished");
        }
    }
}
