using System;
using WelvaFen.Logics.Contacts;
using Android.Content;
using Android.Net;
using Android.App;
using Android.Support.V4.App;
using Android.Widget;
using Mindscape.Raygun4Net;

namespace WelvaFen.Notifications
{
    class GCMAndStatusBarNotification_Handler_SimpleMessage : GCMNotification_BaseHandler
    {
        public GCMAndStatusBarNotification_Handler_SimpleMessage(Context context, Intent intent)
            : base(context, intent){}

        public override void Handle()
        {
            try
            {

                if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) return;

                var title = intent.GetStringExtra("title");
                var message = intent.GetStringExtra("message");
                Android.Net.Uri soundUrl = Android.Net.Uri.Parse(
                   "android.resource://" + context.PackageName + "/raw/"
                   + Resource.Raw.welvafen_sound_reshit);

                var view = new RemoteViews(context.PackageName, Resource.Layout.notification_simple_message);
                view.SetTextViewText(Resource.Id.title, title);
                view.SetTextViewText(Resource.Id.tvMessage, message);

                var pendingIntent = GCMAndStatusBarNotification_BaseHandler.CreateIntentToApplication(context, "simpleMassage", message, null);

                var notification = new NotificationCompat.Builder(context)
                      .SetSmallIcon(Resource.Drawable.icon_welvafen)
                      .SetContentTitle(title)
                      .SetContentText(message)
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
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                    RaygunClient.Current.SendInBackground(ex, Helpers.Raygun.DefaultRayGunArguments);
            }
        }

        private void UpdateApplicationIfActive(Contact contact)
        {
            var notification = new Intent(broadcastUpdateContactString);

            // add infomration to notification
            notification.PutExtra("action", "updated");
            notification.PutExtra("phonenumber", contact.NormalizedPhoneNum);
            notification.PutExtra("passedObject", contact.IsInWelvaFen);
            notification.PutExtra("passedObjectType", "IsInWelvaFen");
            // send broadcast to update tab view
            context.SendBroadcast(notification);

        }

    }
}
