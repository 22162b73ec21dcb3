using Android.Content;
using WelvaFen.Helpers;
using Mindscape.Raygun4Net;
using System;

namespace WelvaFen.Notifications
{
    class GCMNotification_Handler_TokenUpdated : GCMNotification_BaseHandler
    {
        public GCMNotification_Handler_TokenUpdated(Context context, Intent intent) : base(context, intent) { }

        public override void Handle()
        {
            if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) { return; }
            try
            {
                string token = intent.GetStringExtra("message");
                Global.Resources.ServerAccessLayer.Server.UpdateToken(token);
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
