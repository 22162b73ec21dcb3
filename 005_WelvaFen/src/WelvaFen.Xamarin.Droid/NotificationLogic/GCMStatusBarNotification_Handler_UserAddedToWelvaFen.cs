using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Net;
using Android.App;
using WelvaFen.Logics.Contacts;
using Android.Support.V4.App;
using Android.Widget;
using Mindscape.Raygun4Net;
using WelvaFen;

namespace WelvaFen.Notifications
{
    class GCMAndStatusBarNotification_Handler_UserAddedToWelvaFen :  GCMNotification_BaseHandler
    {
        public GCMAndStatusBarNotification_Handler_UserAddedToWelvaFen(Context context, Intent intent)
            : base(context, intent) { }

        public override void Handle()
        {
            try
            {
                if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) return;

                var normalizedPhoneNumber = intent.GetStringExtra("message");
                var deviceType = GetDeviceType();

                var contanactsImAdded = ContactsLogics.GetInstance().SetContactAsWelvaFen(context, normalizedPhoneNumber, deviceType);
                if (contanactsImAdded == null) return;

                var lookUpKeys = contanactsImAdded.Select(x => x.LookupKey).ToList();



                UpdateApplicationIfActive(lookUpKeys, true, deviceType);

                Android.Net.Uri soundUrl = Android.Net.Uri.Parse(
                    "android.resource://" + context.PackageName + "/raw/"
                    + Resource.Raw.welvafen_sound_reshit);

                foreach (var contact in contanactsImAdded)
                {
                    var view = new RemoteViews(context.PackageName, Resource.Layout.notification_crunch_single);
                    view.SetTextViewText(Resource.Id.title, contact.DisplayName);
                    view.SetTextViewText(Resource.Id.tvCrunchMessage, Application.Context.Resources.GetString(Resource.String.HasJoinedWelvaFen));

                    var pendingIntent = GCMAndStatusBarNotification_BaseHandler.CreateIntentToApplication(context, "userAdded", normalizedPhoneNumber, null);

                    var notification = new NotificationCompat.Builder(context)
                          .SetSmallIcon(Resource.Drawable.icon_welvafen)
                          .SetContentTitle(contact.DisplayName + " has joined WelvaFen!")
                          .SetContentText(contact.DisplayName + " has joined WelvaFen!")
                          .SetContentIntent(pendingIntent)
                          .SetSound(soundUrl)
                          .SetSmallIcon(Resource.Drawable.icon_welvafen)
                          .SetPriority((int)NotificationPriority.Default)
                          .SetAutoCancel(true)
                          .Build();

                    notification.ContentView = view;
                    notification.BigContentView = view;

                    var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                    notificationManager.Notify(NotificationId, notification);
                }
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                    RaygunClient.Current.SendInBackground(ex, Helpers.Raygun.DefaultRayGunArguments);
            }
        }

        protected virtual Android.Net.Uri GetNotificationSound()
        {
            return null;
        }

        private void UpdateApplicationIfActive(List<string> lookupKeys, bool isInWelvaFen, string deviceType)
        {
            var notification = new Intent(broadcastUpdateContactString);

            // add infomration to notification
            notification.PutExtra("action", "updated");
            notification.PutStringArrayListExtra("lookupkeys", lookupKeys);
            notification.PutExtra("passedObject", isInWelvaFen);
            notification.PutExtra("additionalInfo", deviceType);
            notification.PutExtra("passedObjectType", "IsInWelvaFen");
            // send broadcast to update tab view
            context.SendBroadcast(notification);

        }
    }
}
