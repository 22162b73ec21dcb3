using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using WelvaFen.Shared.Models;
using WelvaFen.Logics.Contacts;
using WelvaFen.Helpers;
using WelvaFen;
using Android.Util;
using Java.IO;
using Mindscape.Raygun4Net;

namespace WelvaFen.PhoneState
{
    internal abstract class IntentService_PhoneState_Base : IntentService
    {
        public const string Action = "PhoneAction";

        protected User user;

        public override void OnCreate()
        {
            base.OnCreate();
            user = UserUtils.User;
        }

        protected abstract void AddPendingAction();
        protected abstract void UpdateLocalDb(Intent intent);

        protected void UpdateServerAndLocalDB(Intent intent)
        {
            UpdateLocalDb(intent);
            UpdateServer();
        }

        protected virtual SharedCommuncationObjects.BaseResponse UpdateServer()
        {
            // no need to do full update - all the other features will be updated also thru this service (conversation, charger, shutdown)
            // as we need we have count and perform the server updates directly from the intent

            var stateToSend = UserUtils.User.GetStateByBitsRequest(this);
            var response = Global.Resources.ServerAccessLayer.States.UpdateFullState(this, stateToSend);
            return response;
        }

        public bool IsConnected()
        {
            var cm = (ConnectivityManager) GetSystemService(ConnectivityService);  
            var activeConnection = cm.ActiveNetworkInfo;
            var isConnected = (activeConnection != null) && activeConnection.IsConnected;
            return isConnected;
        }
    }

    [Service]
    internal class IntentService_PhoneState_Battery : IntentService_PhoneState_Base
    {
        public const string IsBatteryLow = "isBatteryLow";
        private bool _isBatteryLow;
       
        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                _isBatteryLow = intent.GetBooleanExtra(IsBatteryLow, true);
                UpdateServerAndLocalDB(intent);
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                
            }
        }
        protected override void AddPendingAction(){}
        protected override void UpdateLocalDb(Intent intent)
        {

            user.BatteryMode = _isBatteryLow
                                   ? SharedCommuncationObjects.BatteryMode.Low
                                   : SharedCommuncationObjects.BatteryMode.Normal;
            user.LastRecordDate = System.DateTime.Now;
            UserUtils.User = user;
        }
    }
}
