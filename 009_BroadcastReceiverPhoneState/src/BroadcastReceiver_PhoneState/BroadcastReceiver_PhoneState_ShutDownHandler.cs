/*
 * Unlike the other handlers, this one starts no service: it marks the cached user as shut down and
 * sends the full state to the server directly from Handle.
 */
using Android.Content;
using WelvaFen.Helpers;
using WelvaFen.Logics.MyProfile;
using SharedCommuncationObjects;
using static WelvaFen.UserUtils;

namespace WelvaFen.PhoneState
{
    internal class BroadcastReceiver_PhoneState_ShutDownHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        readonly static string TAG = "BroadcastReceiver_PhoneState_ShutDownHandler";

        public BroadcastReceiver_PhoneState_ShutDownHandler(Context context, Intent intent)
            : base(context, intent)
        {
            Logger.i(TAG, "C'tor Called");
        }

        public override void Handle()
        {
            Logger.i(TAG, "Handle Started");

            // User is UserUtils.User through the static import; the mode is set before
            // GetStateByBitsRequest is called on that same object.
            User.ShutDownMode = ShutDownMode.ShutDown;
            Global.ServerAccessLayer.MyFullState.SendMyFullStateToServer(m_Context, User.GetStateByBitsRequest(m_Context, false, false));

            Logger.i(TAG, "Handle Finished");
        }
    }
}
