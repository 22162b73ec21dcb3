/*
 * Passes a broadcast on to MyPackageReplacedIntentService with a plain explicit intent and no
 * extras. The staged post-update work runs there on a background task, along with its stage
 * bookkeeping in shared preferences, so Handle returns as soon as the service start is requested.
 */
using Android.Content;
using WelvaFen.Helpers;

namespace WelvaFen.PhoneState
{
    internal class BroadcastReceiver_PhoneState_ActionMyPackageReplacedHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        readonly static string TAG = "BroadcastReceiver_PhoneState_ActionMyPackageReplacedHandler";

        public BroadcastReceiver_PhoneState_ActionMyPackageReplacedHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }

        public override void Handle()
        {
            Logger.i(TAG, "Handle Started");
            Intent intentService = new Intent(m_Context, typeof(MyPackageReplacedIntentService));
            m_Context.StartService(intentService);
            Logger.i(TAG, "Handle Finished");
        }
    }
}
