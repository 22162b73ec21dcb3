/*
 * Handles a time-zone start request by reading the default Java time zone's raw offset.
 * OnHandleIntent does not call UpdateServerAndLocalDB, and UpdateLocalDb and AddPendingAction only
 * log.
 */
using Android.App;
using Android.Content;
using Java.Lang;
using Java.Util;
using WelvaFen.Helpers;
using WelvaFen.Logics.MyProfile;
using SharedCommuncationObjects;
using static WelvaFen.UserUtils;

namespace WelvaFen.PhoneState
{
    [Service]
    internal class IntentService_PhoneState_TimeZoneChanged : IntentService_PhoneState_Base
    {
        readonly static string TAG = "IntentService_PhoneState_TimeZoneChanged";
        protected override void OnHandleIntent(Intent intent)
        {
            Logger.i(TAG, "OnHandleIntent Started");
            try
            {
                // Integer division from milliseconds to minutes: a raw offset of 19800000
                // (UTC+5:30) gives 330. The raw offset ignores daylight saving.
                var timeZoneOffset = Java.Util.TimeZone.Default.RawOffset / 1000 / 60;
            }
            catch (System.Exception err)
            {
                Logger.e(TAG, "OnHandleIntent Failed", err);
                Raygun.SendHandledException(err);
            }
            Logger.i(TAG, "OnHandleIntent Finished");
        }


        protected override void AddPendingAction()
        {
            Logger.i(TAG, "AddPendingAction Called");
        }

        protected override void UpdateLocalDb(Intent intent)
        {
            Logger.i(TAG, "UpdateLocalDb Called");
        }
    }
}
