using System;

using Android.Content;
using Android.App;
using Android.OS;
using Android.Media;
using Mindscape.Raygun4Net;
using WelvaFen.Analytics;
using SharedCommuncationObjects;

namespace WelvaFen.PhoneState
{
    [Service]
    class IntentService_PhoneState_RingerMode : IntentService_PhoneState_Base
    {
        private RingerMode ringerMode;

        public override void OnCreate()
        {
            base.OnCreate();
        }

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                var ringerManger = (AudioManager)ApplicationContext.GetSystemService(Context.AudioService);
                ringerMode = ringerManger.RingerMode;
                UpdateServerAndLocalDB (intent);
            }
            catch (Exception e)
            {
                if (RaygunClient.Current != null) RaygunClient.Current.SendInBackground(e, WelvaFen.Global.Resources.DefaultRayGunArguments);
            }
        }

        protected override void AddPendingAction()
        {
        }

        protected override void UpdateLocalDb(Intent intent)
        {
            user.PhoneRingerMode = ringerMode;
            user.LastRecordDate = DateTime.Now;
            UserUtils.User = user;
        }
    }
}
