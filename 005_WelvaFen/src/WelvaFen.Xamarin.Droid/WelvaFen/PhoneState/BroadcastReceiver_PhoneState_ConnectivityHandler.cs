using System;
using Android.Content;
using Android.Net;
using Android.Util;
using Android.App;
using Mindscape.Raygun4Net;
using WelvaFen.Helpers;
using Java.IO;
using SharedCommuncationObjects;

namespace WelvaFen.PhoneState
{
    class BroadcastReceiver_PhoneState_ConnectivityHandler : BroadcastReceiver_PhoneState_BaseHandler
    {
        public BroadcastReceiver_PhoneState_ConnectivityHandler(Context context, Intent intent)
            : base( context, intent){ }

        public override void Handle()
        {
            var isConnected = !Intent.GetBooleanExtra(ConnectivityManager.ExtraNoConnectivity, false);
            var service = new Intent(Context, typeof(ConnectivityStateService));
            service.PutExtra("IsConnected", isConnected);
            Context.StartService(service);
        }
    }

    [Service]
    
    internal class ConnectivityStateService : IntentService
    {
        public const string IsConnected = "IsConnected";
        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                Global.Resources.ServerAccessLayer.Server.IsFaultyConnection = false;

                Log.Debug("phonestate", "phonestate: ConnectivityStateService " + intent.Action);
                if (Global.Resources.ServerAccessLayer.Server.IsInternetOn(this))
                {
                    if (!Global.Resources.ServerAccessLayer.Server.ServerAddressUpdated)
                        Global.Resources.ServerAccessLayer.Account.ConvertOldTokenToNew(this);


                    // try to send full state - since this method will be called on internet up
                    var fullStateSender = new FullStateSender(Global.Resources.ServerAccessLayer, this){SendOnlyIfUpdated = true} ;
                    fullStateSender.SendFullState();
                    Global.Resources.PendingActions.SendAll(this, false);
                    //check time zone change
                    var tz = TimeZone.CurrentTimeZone;

                    var currentTz = tz.GetUtcOffset(DateTime.Now).TotalHours;
                    if (Math.Abs(UserUtils.GetMyTimeZone(false) - currentTz) > 0.0001)
                    {
                        UserUtils.SaveMyTimeZone(currentTz);
                        Global.Resources.ServerAccessLayer.States.UpdateTimeZone(this, currentTz);
                    }
                    
                }

          }
          catch (System.Exception ex)
          {
                if (RaygunClient.Current != null)
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
          }
        }
    }
}
