using Android.Content;

namespace WelvaFen.PhoneState
{
    class BroadcastReceiver_PhoneState_PowerConnectedHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        public BroadcastReceiver_PhoneState_PowerConnectedHandler(Context context, Intent intent)
            : base(context, intent)
        {
        }

        public override void Handle()
        {
            if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted)
                return;

            Intent intentBatteryService = new Intent(Context, typeof(IntentService_PhoneState_PowerConnected));
            intentBatteryService.PutExtra(IntentService_PhoneState_PowerConnected.IsBatteryConnected, Intent.Action == Intent.ActionPowerConnected);
            Context.StartService(intentBatteryService);
        }

    }
}
