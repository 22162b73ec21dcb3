using Android.Content;
using Android.Provider;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using Mindscape.Raygun4Net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvaFen.Notifications
{
	class GCMNotification_Handler_UserAddedToWelvaFen_Silently : GCMNotification_BaseHandler
	{
		public GCMNotification_Handler_UserAddedToWelvaFen_Silently(Context context, Intent intent) : base(context, intent) { }

		public override void Handle()
		{
            try
            {
                if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) { return; }
                string phoneNumber = intent.GetStringExtra("message");
                string deviceType = GetDeviceType();
                List<Contact> updatedContacts = ContactsLogics.GetInstance().SetContactAsWelvaFen(context, phoneNumber, deviceType);
                if (updatedContacts == null) { return; }
                var listkeys = new List<string>(updatedContacts.Select(x => x.LookupKey));
                UpdateApplicationIfActive(listkeys, true, deviceType);
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

        private void UpdateApplicationIfActive(List<string> lookupKeys, bool isInWelvaFen, string deviceType)
		{
			var broadcastIntent = new Intent("WelvafenUpdateContactMainActivity");
			broadcastIntent.PutExtra("action", "updated");
			broadcastIntent.PutStringArrayListExtra("lookupkeys", lookupKeys);
			broadcastIntent.PutExtra("passedObject", isInWelvaFen);
			broadcastIntent.PutExtra("additionalInfo", deviceType);
			broadcastIntent.PutExtra("passedObjectType", "IsInWelvaFen");
			context.SendBroadcast(broadcastIntent);
		}
	}
}
