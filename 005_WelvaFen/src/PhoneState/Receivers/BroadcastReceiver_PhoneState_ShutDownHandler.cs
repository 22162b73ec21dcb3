using Android.Content;

namespace WelvaFen.PhoneState
{
    class BroadcastReceiver_PhoneState_ShutDownHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        public BroadcastReceiver_PhoneState_ShutDownHandler(Context context, Intent intent)
            : base(context, intent)
        {
        }

        public override void Handle()
        {

            if (!WelvaFen.UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted)
                return;
            SendPhoneOffToServerQuickly();
        }

        private void SendPhoneOffToServerQuickly()
        {
            WelvaFen.UserUtils.User.ShutDownMode = SharedCommuncationObjects.ShutDownMode.ShutDown;
			Global.Resources.ServerAccessLayer.States.UpdateFullState(this.Context, WelvaFen.UserUtils.User.GetStateByBitsRequest(this.Context));
        }
    }
}
