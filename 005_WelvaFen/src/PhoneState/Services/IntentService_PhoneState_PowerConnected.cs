using System;

using Android.Content;
using Android.App;
using Android.OS;
using Android.Media;
using Mindscape.Raygun4Net;
using WelvaFen.Analytics;
using SharedCommuncationObjects;

namespace WelvaFen.PhoneState
{
    [Service]
    class IntentService_PhoneState_PowerConnected : IntentService_PhoneState_Base
    {
        public const string IsBatteryConnected = "BatteryConnected";
        bool _isCharging;

        public override void OnCreate()
        {
            base.OnCreate();
        }

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                _isCharging = intent.GetBooleanExtra(IsBatteryConnected, false);
                UpdateServerAndLocalDB (intent);
            }
            catch (Exception e)
            {
                if (RaygunClient.Current != null) RaygunClient.Current.SendInBackground(e, WelvaFen.Global.Resources.DefaultRayGunArguments);
            }
        }

        protected override void AddPendingAction()
        {
        }

        protected override void UpdateLocalDb(Intent intent)
        {
            user.ChargingMode = _isCharging ? ChargingMode.Connected : ChargingMode.Disconnected;
            user.LastRecordDate = DateTime.Now;
            UserUtils.User = user;
        }
    }
}
