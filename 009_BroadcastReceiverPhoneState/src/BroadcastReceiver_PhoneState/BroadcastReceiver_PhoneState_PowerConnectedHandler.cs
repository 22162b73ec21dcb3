/*
 * Reports charging state. The handler reduces the power broadcast to a boolean and starts
 * IntentService_PhoneState_PowerConnected, which keeps the flag in _isCharging. Through the base
 * UpdateServerAndLocalDB the service maps it to a ChargingMode on the cached user and sends the
 * full state to the server.
 */
using Android.App;
using Android.Content;
using WelvaFen.Helpers;
using WelvaFen.Logics.MyProfile;

namespace WelvaFen.PhoneState
{
    internal class BroadcastReceiver_PhoneState_PowerConnectedHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        readonly static string TAG = "BroadcastReceiver_PhoneState_PowerConnectedHandler";

        public BroadcastReceiver_PhoneState_PowerConnectedHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }

        public override void Handle()
        {
            Logger.i(TAG, "Handle Started");
            
            Intent intentService = new Intent(m_Context, typeof(IntentService_PhoneState_PowerConnected));
            // True only when the action is exactly ActionPowerConnected; any other action, such as
            // power being disconnected, yields false.
            intentService.PutExtra(IntentService_PhoneState_PowerConnected.IsBatteryConnected, Intent.Action == Intent.ActionPowerConnected);
            m_Context.StartService(intentService);

            Logger.i(TAG, "Handle Finished");
        }
    }

    [Service]
    internal class IntentService_PhoneState_PowerConnected : IntentService_PhoneState_Base
    {
        public const string IsBatteryConnected = "BatteryConnected";
        readonly static string TAG = "IntentService_PhoneState_PowerConnected";

        /// <summary>
        /// Carries the flag from OnHandleIntent to UpdateLocalDb, which the base class calls inside
        /// UpdateServerAndLocalDB.
        /// </summary>
        private bool _isCharging;
        protected override void OnHandleIntent(Intent intent)
        {
            Logger.i(TAG, "OnHandleIntent Started");
            try
            {
                // A missing extra reads as false, so the user is recorded as disconnected.
                _isCharging = intent.GetBooleanExtra(IsBatteryConnected, false);
                UpdateServerAndLocalDB(intent);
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
            Logger.i(TAG, "UpdateLocalDb Started");

            // Written back to UserUtils.User before the base class builds the server request from
            // it; profile listeners are then notified.
            m_User.ChargingMode = _isCharging ? SharedCommuncationObjects.ChargingMode.Connected : SharedCommuncationObjects.ChargingMode.Disconnected;
            m_User.LastRecordDate = System.DateTime.Now;
            UserUtils.User = m_User;
            MyProfileCallbacksUpdater.Update_MyProfilePropertiesWereUpdated();

            Logger.i(TAG, "UpdateLocalDb Finished");
        }
    }
}
