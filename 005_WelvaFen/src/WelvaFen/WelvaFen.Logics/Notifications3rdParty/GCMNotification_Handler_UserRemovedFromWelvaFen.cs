using Android.Content;
using WelvaFen.Helpers;
using Mindscape.Raygun4Net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvaFen.Notifications
{
    class GCMNotification_Handler_UserRemovedFromWelvaFen : GCMNotification_BaseHandler
    {
        public GCMNotification_Handler_UserRemovedFromWelvaFen(Context context, Intent intent) : base(context, intent) { }

        public override void Handle()
        {
            try
            {
                if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) { return; }
                string messageString = (string)intent.GetStringExtra("message");
                if (string.IsNullOrEmpty(messageString)) { return; }
                List<string> phoneNumberList = intent.GetStringExtra("message").Split(',').ToList();
                if (!phoneNumberList.IsNullOrEmpty())
                {
                    phoneNumberList.ForEach(DAL.DeleteWelvaFenContactByNormalizedPhoneNumber);
                    UpdateApplicationIfActive(phoneNumberList, false);
                }
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

        private void UpdateApplicationIfActive(List<string> phoneNumbers, bool isInWelvaFen)
        {
            foreach (var phone in phoneNumbers)
            {
                var broadcastIntent = new Intent("WelvafenUpdateContactMainActivity");
                broadcastIntent.PutExtra("action", "updated");
                broadcastIntent.PutExtra("phonenumber", phone);
                broadcastIntent.PutExtra("passedObject", isInWelvaFen);
                broadcastIntent.PutExtra("passedObjectType", "IsInWelvaFen");
                context.SendBroadcast(broadcastIntent);
            }
        }
    }
}
