using Android.Content;

namespace WelvaFen.PhoneState
{
    class BroadcastReceiver_PhoneState_ActionMyPackageReplacedHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        public BroadcastReceiver_PhoneState_ActionMyPackageReplacedHandler(Context context, Intent intent)
            : base(context, intent)
        {
        }

        public override void Handle()
        {
            Intent updateAppIntent = new Intent(Context, typeof(ActionMyPackageReplacedService));
            Context.StartService(updateAppIntent);
        }
    }
}
