using Android.Content;
using WelvaFen.Helpers;
using Mindscape.Raygun4Net;
using SharedCommuncationObjects;
using System;

namespace WelvaFen.Notifications
{
    class GCMNotification_Handler_ContactUpdated : GCMNotification_BaseHandler
    {
       
        public GCMNotification_Handler_ContactUpdated(Context context, Intent intent) : base(context, intent)
        { }

        public override void Handle()
        {
            try
            {
                if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) { return; }
                if (SharedPrefsManager.GetPrefs("isOnPause") == "paused" && SharedPrefsManager.GetPrefs("isPopUpRunning") == "false")
                {
                    Global.Resources.ServerAccessLayer.States.DeleteMyInterestedContactsAsync(context);
                    return;
                }
                string phoneNumber = intent.GetStringExtra("message");
                var broadcastUpdatedMainActivity = new Intent("updateMainActivity");
                string updatedState = (string)intent.GetStringExtra("UpdatedState");
                broadcastUpdatedMainActivity.PutExtra("phonenumber", phoneNumber);
                broadcastUpdatedMainActivity.PutExtra("passedObject", updatedState);
                broadcastUpdatedMainActivity.PutExtra("action", "updated");
                context.SendBroadcast(broadcastUpdatedMainActivity);
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
        }
    }
}
