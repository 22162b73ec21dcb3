using Android.Content;
using Android.App;
using Android.Graphics;
using Android.Provider;
using Uri = Android.Net.Uri;
using Android.Support.V4.App;
using Android.Widget;
using WelvaFen.Helpers;
using Mindscape.Raygun4Net;
using System;
using System.Collections.Generic;
using Contacts = Android.Provider.ContactsContract.Contacts;
using Debug = System.Diagnostics.Debug;
using WelvaFen.Logics.Contacts;

namespace WelvaFen.Notifications
{
    abstract class GCMAndStatusBarNotification_BaseHandler : GCMNotification_BaseHandler
    {
        private readonly string _notificationListId;
        readonly NotificationCancellationReceiver<GCMNotificationData> _cancelationReceiver;

        protected abstract string BroadcastRemovedString { get; }

        protected abstract void DoExtraSpecificWork(Contact contact);

        protected abstract NotificationType GetNotificationType();

        protected GCMAndStatusBarNotification_BaseHandler(Context context, Intent intent) : base(context, intent)
        {
            _notificationListId = GetType().Name;
            _cancelationReceiver = new NotificationCancellationReceiver<GCMNotificationData>(NotificationId);
        }

        public override void Handle()
        {
            try
            {
                if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) { return; }
                int notificationId = NotificationId;
                _cancelationReceiver.RegisterReceiver(context, new IntentFilter(BroadcastRemovedString));

                var message = (string)intent.GetStringExtra("message");
                Contact contact = ContactsLogics.GetInstance().GetContactByPhoneNumber(context, message);

                NotificationType notificationType = GetNotificationType();
                var notificationPriority = GetNotificationPriority();
                var lightColor = GetNotificationColor();
                var vibration = GetNotificationVibration();
                Uri sound = GetNotificationSound();
                var newNotification = BuildSingleExpandableNotification(new GCMNotificationData(contact, notificationType), BroadcastRemovedString,
                    notificationId, notificationPriority, lightColor, vibration, sound);

                var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                notificationManager.Notify(notificationId, newNotification);
                NotificationCancellationReceiver<GCMNotificationData>.NotificationCount++;
                DoExtraSpecificWork(contact);
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Helpers.Raygun.DefaultRayGunArguments);
                }
            }
        }

        protected virtual NotificationPriority GetNotificationPriority()
        {
            return NotificationPriority.Default;
        }

        protected virtual Color GetNotificationColor()
        {
            return new Color(0, 0, 255, 255);
        }

        protected virtual long[] GetNotificationVibration()
        {
            var vibration = new long[1];
            return vibration;
        }

        protected virtual Uri GetNotificationSound()
        {
            return Android.Net.Uri.Parse("android.resource://" + context.PackageName + "/raw/" + Resource.Raw.welvafen_sound_reshit);
        }

        private NotificationCompat.InboxStyle GetInboxStyle(List<GCMNotificationData> crunchingContacts)
        {
            NotificationCompat.InboxStyle inboxStyle = new NotificationCompat.InboxStyle().SetBigContentTitle(GetMultiTitle(crunchingContacts.Count));
            foreach (var contact in crunchingContacts)
            {
                inboxStyle.AddLine(string.Format("{0} {1}", contact.Contact.DisplayName, contact.GetNotificationMessage()));
            }
            return inboxStyle;
        }

        private Notification BuildSingleExpandableNotification(GCMNotificationData notificationData,
            string cancelationString, int notificationId, NotificationPriority notificationPriority,
            Color lightColor, long[] vibration, Uri sound)
        {
            var phoneNumber = intent.GetStringExtra("message");

            var deleteIntent = NotificationRemovedIntent(cancelationString, notificationId);
            var deletePendingIntent = PendingIntent.GetBroadcast(context, notificationId, deleteIntent,
                PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

            var notificationContentPendingIntentNonBullShitPendingIntentUsedBecauseStupidAppStoreDoesntKnowHowToCallAStartedActivityWithAnotherIntent = CreateIntentToApplication(context, phoneNumber, deleteIntent);

            var crunchSingleExpandedView = new RemoteViews(context.PackageName, Resource.Layout.notification_crunch_single_expanded);
            crunchSingleExpandedView.SetTextViewText(Resource.Id.title, notificationData.Contact.DisplayName);
            crunchSingleExpandedView.SetTextViewText(Resource.Id.tvCrunchMessage, notificationData.GetNotificationMessage());
            crunchSingleExpandedView.SetTextViewText(Resource.Id.timeStamp, notificationData.TimeStamp.ToString());
            crunchSingleExpandedView.SetOnClickPendingIntent(Resource.Id.rlCallContact, GetCallIntent(notificationData.Contact.PhoneNumber));
            crunchSingleExpandedView.SetOnClickPendingIntent(Resource.Id.rlMessage, MoreActions.ActionWhatsAppOrSmsFromNotification(notificationData.Contact, context));
            crunchSingleExpandedView.SetOnClickPendingIntent(Resource.Id.rlNotRelevant, deletePendingIntent);

            var crunchSingleView = new RemoteViews(context.PackageName, Resource.Layout.notification_crunch_single);
            crunchSingleView.SetTextViewText(Resource.Id.title, notificationData.Contact.DisplayName);
            crunchSingleView.SetTextViewText(Resource.Id.tvCrunchMessage, notificationData.GetNotificationMessage());
            crunchSingleView.SetTextViewText(Resource.Id.timeStamp, notificationData.TimeStamp.ToString());
            Bitmap completedInfo = GetContactBitmap(context, notificationData.Contact);
            crunchSingleExpandedView.SetImageViewBitmap(Resource.Id.contactImage, completedInfo);
            crunchSingleView.SetImageViewBitmap(Resource.Id.contactImage, completedInfo);

            Notification notification = new NotificationCompat.Builder(context)
                .SetContentTitle(notificationData.Contact.DisplayName)
                .SetContentText(notificationData.GetNotificationMessage())
                .SetSound(sound)
                .SetSmallIcon(Resource.Drawable.icon_welvafen)
                .SetLargeIcon(completedInfo)
                .SetPriority((int)notificationPriority)
                .SetAutoCancel(true)
                .SetContentIntent(notificationContentPendingIntentNonBullShitPendingIntentUsedBecauseStupidAppStoreDoesntKnowHowToCallAStartedActivityWithAnotherIntent)
                .SetLights((int)lightColor, 500, 5000)
                .SetVibrate(vibration)
                .SetDeleteIntent(deletePendingIntent)
                .Build();

            //Defines user interface layout for the notification
            //Ordered from least to most expanded:
            notification.ContentView = crunchSingleView;
            notification.BigContentView = crunchSingleExpandedView;

            return notification;
        }

        private PendingIntent GetCallIntent(string phoneNumber)
        {
            var uri = Android.Net.Uri.Parse("tel:" + phoneNumber);
            var callContactIntent = new Intent(Intent.ActionCall, uri);
            var resultPendingIntent = PendingIntent.GetActivity(context, 1, callContactIntent, 0);
            return resultPendingIntent;
        }

        public static PendingIntent CreateIntentToApplication(Context context, string message, Intent additionalIntent)
        {
            return CreateIntentToApplication(context, "crunch", message, additionalIntent);
        }

        public static PendingIntent CreateIntentToApplication(Context context, string intentType, string message, Intent additionalIntent)
        {
            var notIntent = new Intent(context, Logics.GlobalLogics.s_MainActivityType);
            notIntent.PutExtra("IntentType", intentType);
            notIntent.PutExtra("id", message);
            var stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);
            stackBuilder.AddParentStack(Java.Lang.Class.FromType(Logics.GlobalLogics.s_MainActivityType));
            stackBuilder.AddNextIntent(notIntent);

            var contactPendingIntent = stackBuilder.GetPendingIntent(0, (int)PendingIntentFlags.UpdateCurrent);
            return contactPendingIntent;
        }

        private Intent NotificationRemovedIntent(string cancelationString, int notificationId)
        {
            var intent = new Intent();
            intent.SetAction(BroadcastRemovedString);
            intent.AddFlags(ActivityFlags.IncludeStoppedPackages);
            intent.PutExtra("messagetype", SharedCommuncationObjects._3RdPartyCommunication.PushMessageType.IWasCrunchedByContact.ToString());
            intent.PutExtra("message", cancelationString);
            intent.PutExtra("notificationId", notificationId);
            return intent;
        }

        private string GetMultiTitle(int crunchesCount)
        {
            return crunchesCount + " " + Android.App.Application.Context.Resources.GetString(Resource.String.NewCrunches);
        }

        private Bitmap GetContactBitmap(Context context, Contact contact)
        {
            if (contact.PhotoId != 0)
            {
                Android.Net.Uri contactUri = ContentUris.WithAppendedId(Contacts.ContentUri, contact.Id);
                Android.Net.Uri photoUri = Android.Net.Uri.WithAppendedPath(contactUri, Contacts.Photo.ContentDirectory);
                try
                {
                    using (var s = context.ContentResolver.OpenInputStream(photoUri))
                    {
                        if (s == null) { return null; }
                        var toReturn = BitmapFactory.DecodeStream(s);
                        s.Close();
                        return toReturn;
                    }
                }
                catch (Exception ex)
                {
                    if (RaygunClient.Current != null)
                    {
                        RaygunClient.Current.SendInBackground(ex, Helpers.Raygun.DefaultRayGunArguments);
                    }
                }
                return null;
            }
            else
            {
                return BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.notification_contact_default_photo_round);
            }
        }
    }
}
