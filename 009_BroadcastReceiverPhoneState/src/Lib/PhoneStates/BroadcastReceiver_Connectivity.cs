/*
 * Receives connectivity-change broadcasts and acts only for a registered user. It tags error
 * reports with that user's phone number and runs the connectivity handler on the intent. Any
 * exception from that work is logged and reported instead of escaping OnReceive.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using WelvaFen.Helpers;
using WelvaFen.Logics.MyProfile;

namespace WelvaFen.PhoneState
{
    [BroadcastReceiver()]
    [IntentFilter(new[] { ConnectivityManager.ConnectivityAction })]
    class BroadcastReceiver_Connectivity : BroadcastReceiver
    {
        private static String TAG = "BroadcastReceiver_Connectivity";

        public override void OnReceive(Context context, Intent intent)
        {
            Logger.i(TAG, "OnReceive Started");
            // Raygun is initialized before the try block so the catch below can report through it;
            // an exception thrown by this call is not caught.
            Raygun.Init(context.Resources.GetString(Resource.String.RAYGUN_KEY));

            try
            {
                if (intent != null && UserUtils.User != null && UserUtils.IsRegistered())
                {
                    Raygun.SetCurrentPhoneNumber(UserUtils.GetPhoneNumber());
                    new BroadcastReceiver_PhoneState_ConnectivityHandler(context, intent).Handle();
                }
            }
            catch (System.Exception e)
            {
                Logger.e(TAG, "OnReceive Failed", e);
                Raygun.SendHandledException(e);
            }

            Logger.i(TAG, "OnReceive Finished");
        }
    }
}
