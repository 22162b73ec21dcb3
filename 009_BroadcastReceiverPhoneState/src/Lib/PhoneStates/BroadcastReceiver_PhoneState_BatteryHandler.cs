/*
 * Turns battery-low and battery-okay broadcasts into a battery flag that the handler passes to an
 * intent service. The service stores the flag and calls the base UpdateServerAndLocalDB. Its
 * UpdateLocalDb override records the battery mode and time on the stored user and notifies profile
 * listeners.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using C = SharedCommuncationObjects;
using WelvaFen.Helpers;
using WelvaFen.DAL.Models;
using WelvaFen.Logics.MyProfile;
using WelvaFen.Logics.BusinessPopup;
using Java.Util;
using Java.Lang;

namespace WelvaFen.PhoneState
{
    // Battery
    class BroadcastReceiver_PhoneState_BatteryHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        private static string TAG = "BroadcastReceiver_PhoneState_BatteryHandler";

        public BroadcastReceiver_PhoneState_BatteryHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }
        public override void Handle()
        {
            Logger.i(TAG, "Handle Started");

            Intent intentService = new Intent(m_Context, typeof(IntentService_PhoneState_Battery));
            // The extra is true only for ActionBatteryLow; ActionBatteryOkay, the factory's other
            // battery action, gives false.
            intentService.PutExtra(IntentService_PhoneState_Battery.IsBatteryLow, Intent.Action == Android.Content.Intent.ActionBatteryLow);
            m_Context.StartService(intentService);

            Logger.i(TAG, "Handle Finished");
        }
    }

    [Service]
    class IntentService_PhoneState_Battery : IntentService_PhoneState_Base
    {
        public const string IsBatteryLow = "isBatteryLow";
        private static string TAG = "IntentService_PhoneState_Battery";

        /// <summary>
        /// UpdateLocalDb reads this field, so OnHandleIntent sets it before calling
        /// UpdateServerAndLocalDB.
        /// </summary>
        private bool m_IsBatteryLow;

        protected override void OnHandleIntent(Intent intent)
        {
            Logger.i(TAG, "OnHandleIntent Started");
            try
            {
                // If the extra is missing, the default of true treats the battery as low.
                m_IsBatteryLow = intent.GetBooleanExtra(IsBatteryLow, true);

                UpdateServerAndLocalDB(intent);
            }
            catch (System.Exception e)
            {
                Logger.e(TAG, "OnHandleIntent Failed", e);
                Raygun.SendHandledException(e);
            }

            Logger.i(TAG, "OnHandleIntent Finished");
        }

        /// <summary>
        /// Does nothing beyond logging.
        /// </summary>
        protected override void AddPendingAction()
        {
            Logger.i(TAG, "AddPendingAction Called");
        }

        // Update Local DB

        protected override void UpdateLocalDb(Intent intent)
        {
            Logger.i(TAG, "UpdateLocalDb Started");

            // Sets the mode and timestamp, writes the user back through UserUtils.User and only
            // then tells profile listeners that the properties changed.
            m_User.BatteryMode = m_IsBatteryLow ? C.BatteryMode.LowBattery : C.BatteryMode.Normal;
            m_User.LastRecordDate = System.DateTime.Now;
            UserUtils.User = m_User;
            MyProfileCallbacksUpdater.Update_MyProfilePropertiesWereUpdated();

            Logger.i(TAG, "UpdateLocalDb Finished");
        }

    }
}
