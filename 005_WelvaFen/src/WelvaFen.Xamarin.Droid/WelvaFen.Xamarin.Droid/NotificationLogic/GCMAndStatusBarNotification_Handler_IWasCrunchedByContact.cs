using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Support.V4.App;
using Android.Widget;
using WelvaFen.Logics.Contacts;
using WelvaFen.DAL.Models;
using Java.IO;
using Mindscape.Raygun4Net;

namespace WelvaFen.Notifications
{
    // GCMNotification_Handler_IWasCrunchedByContact
    //----------------------

    class GCMAndStatusBarNotification_Handler_IWasCrunchedByContact : GCMAndStatusBarNotification_BaseHandler
    {
        private const string Crunchremoved = "CrunchRemoved";

        protected override string BroadcastRemovedString
        {
            get { return Crunchremoved; }
        }

        string CrunchSummary = Application.Context.Resources.GetString(Resource.String.CrunchSummary);

        public GCMAndStatusBarNotification_Handler_IWasCrunchedByContact(Context context, Intent intent)
            : base(context, intent) { }

        protected override async void DoExtraSpecificWork(Contact contact)
        {
            // add the crunch
            var crunch = new Crunch(contact.NormalizedPhoneNum, DateTime.Now, CrunchType.ByContact, false, false);
            await WelvaFen.DAL.WelvaFenDB_Crunches.InsertCrunchToDbAsync(crunch);
        }

        protected override NotificationType GetNotificationType()
        {
            return NotificationType.YouWereCrunched;
        }

        protected override NotificationPriority GetNotificationPriority()
        {
            return NotificationPriority.Max;
        }

        protected override long[] GetNotificationVibration()
        {
            return new long[] { 100, 400, 100, 500 };
        }

        private void UpdateApplicationIfActive()
        {
            var notification = new Intent(broadcastUpdateContactString);

            // add infomration to notification
            notification.PutExtra("action", "wascrunched");

            // send broadcast to update tab view
            context.SendBroadcast(notification);
        }

    }
}
