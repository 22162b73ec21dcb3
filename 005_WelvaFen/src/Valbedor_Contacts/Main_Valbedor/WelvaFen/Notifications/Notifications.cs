/*
 * Holds data for a push notification: the contact, the notification type and the local time the
 * object was created. It turns the type into a localized message string.
 */
using System;


using Android.App;
using Android.Content;
using System.Text;
using Android.Graphics;
using Android.Media;
using Analytics;
using Android.OS;
using Android.Views.Animations;
using Mindscape.Raygun4Net;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Notifications.ApplicationNotification;
using SharedCommuncationObjects;

namespace WelvaFen.Notifications
{
    internal class GCMNotificationData
    {
        public Contact Contact { get; set; }
        public NotificationType NotificationType { get; set; }
        public DateTime TimeStamp { get; set; }

        public GCMNotificationData(Contact contact, NotificationType notificationType)
        {
            Contact = contact;
            NotificationType = notificationType;
            // The timestamp is fixed at construction time, not when the notification is shown.
            TimeStamp = DateTime.Now;
        }

        public string GetNotificationMessage()
        {
            string message = string.Empty;
            // The two "free" types share the availability text. Any type not listed yields an
            // empty string, so callers get "" rather than null.
            switch (NotificationType)
            {
                case NotificationType.YouWereCrunched:
                    message += Application.Context.Resources.GetString(Resource.String.CrunchedYou);
                    break;

                case NotificationType.CrunchedFreeFinishedConversation:
                case NotificationType.CrunchedFreeTurnPhoneOn:
                    message += Application.Context.Resources.GetString(Resource.String.IsAvailable);
                    break;
            }
            return message;
        }
    }
}
