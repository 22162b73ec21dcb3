using System;
using Android.App;
using Android.Content;
using WelvaFen.Logics.Contacts;
using WelvaFen.Shared.Models;
using Exception = System.Exception;
using Android.Util;
using Java.IO;
using Android.Content.PM;
using WelvaFen.Helpers;
using WelvaFen;
using Mindscape.Raygun4Net;

namespace WelvaFen.PhoneState
{
    [BroadcastReceiver]
    [IntentFilter(new[] {"android.net.conn.CONNECTIVITY_CHANGE"})]
    class BroadcastReceiver_Connectivity : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                if (intent != null && (UserUtils.User != null) && UserUtils.IsRegistered() && UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted)
                {
                    Log.Debug("phonestate", "phonestate: ReceiverPhoneState " + intent.Action);
                    RaygunClient.Current.User = UserUtils.User.PhoneNumber;
                    var handler = new BroadcastReceiver_PhoneState_ConnectivityHandler(context, intent);
                    handler.Handle();
                }

            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
            }
        }
    }
}
