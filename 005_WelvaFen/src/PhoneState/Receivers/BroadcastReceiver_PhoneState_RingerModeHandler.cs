using Android.Content;
using SharedCommuncationObjects;
using Android.Media;

namespace WelvaFen.PhoneState
{
    class BroadcastReceiver_PhoneState_RingerModeHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        public BroadcastReceiver_PhoneState_RingerModeHandler(Context context, Intent intent)
            : base(context, intent)
        {
        }

        public override void Handle()
        {
            if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted)
                return;

            Intent intentPowerSaverService = new Intent(Context, typeof(IntentService_PhoneState_RingerMode));
            intentPowerSaverService.PutExtra("PhoneAction", "RingerMode");
            Context.StartService(intentPowerSaverService);
        }
    }
}
