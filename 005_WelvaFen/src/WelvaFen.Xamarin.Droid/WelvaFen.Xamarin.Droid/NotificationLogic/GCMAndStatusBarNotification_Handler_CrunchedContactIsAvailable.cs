using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Media;
using Android.Support.V4.App;
using Android.App;
using Android.Widget;
using WelvaFen.DAL.Models;
using Mindscape.Raygun4Net;
using WelvaFen.Logics.Contacts;

namespace WelvaFen.Notifications
{
    // GCMNotification_Handler_CrunchedContactIsAvailable
    //----------------------

    class GCMAndStatusBarNotification_Handler_CrunchedContactIsAvailable : GCMAndStatusBarNotification_BaseHandler
    {
        private const string Crunchremoved = "CrunchedContactIsAvailableRemoved";

        protected override string BroadcastRemovedString
        {
            get { return Crunchremoved; }
        }

        public GCMAndStatusBarNotification_Handler_CrunchedContactIsAvailable(Context context, Intent intent)
            : base(context, intent) { }

        protected override void DoExtraSpecificWork(Contact contact)
        {
            contact.CrunchedState = ContactCrunchStatus.NotCrunched;
            contact.ConversationMode = SharedCommuncationObjects.ConversationMode.NoConversation;
            contact.ShutPhone = SharedCommuncationObjects.ShutDownMode.Normal;
            // update contact crunch state - as the contact am not crunched anymore
            var crunchedContacts = WelvaFen.DAL.WelvaFenDB_WelvaFenContacts.GetWelvaFenContactsByNormalizedPhoneNumber(contact.NormalizedPhoneNum);
            crunchedContacts.ForEach(x => x.IsCrunchedByMe = false);
            WelvaFen.DAL.WelvaFenDB_WelvaFenContacts.UpdateWelvaFenContacts(crunchedContacts);

            UpdateApplicationIfActive(crunchedContacts.Select(x => x.LookupKey).ToList(), false);

        }

        protected override NotificationType GetNotificationType()
        {
            var stringType = intent.GetStringExtra("notificationType");
            NotificationType notificationType;
            if (!Enum.TryParse(stringType, out notificationType))
                notificationType = NotificationType.BestRegards;

            return notificationType;
        }

        protected override Android.App.NotificationPriority GetNotificationPriority()
        {
            return NotificationPriority.Max;
        }
        protected override long[] GetNotificationVibration()
        {
            return new long[] { 100, 400, 100, 500 };
        }

        private void UpdateApplicationIfActive(List<string> lookupKeys, bool isCrunchedByMe)
        {
            var notification = new Intent(broadcastUpdateContactString);

            // add infomration to notification
            notification.PutExtra("action", "updated");
            notification.PutStringArrayListExtra("lookupkeys", lookupKeys);
            notification.PutExtra("passedObject", isCrunchedByMe);
            notification.PutExtra("passedObjectType", "IsAvailable");
            // send broadcast to update tab view
            context.SendBroadcast(notification);

        }
    }
}
