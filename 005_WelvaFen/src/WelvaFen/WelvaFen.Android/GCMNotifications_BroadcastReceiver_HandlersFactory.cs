using Android.Content;
using WelvaFen.Helpers;
using Mindscape.Raygun4Net;
using Newtonsoft.Json;
using SharedCommuncationObjects;
using SharedCommuncationObjects._3RdPartyCommunication;
using System;

namespace WelvaFen.Notifications
{
    class GCMNotifications_BroadcastReceiver_HandlersFactory
    {
        private const string MESSAGE_TYPE = "messagetype";
        

        public static GCMNotification_BaseHandler GetNotificationHandler(Context context, Intent intent)
        {
            try
            {
                PushMessageType messageType = (PushMessageType)Enum.Parse(typeof(PushMessageType), intent.GetStringExtra(MESSAGE_TYPE));
                switch (messageType)
                {
                    case PushMessageType.CrunchedContactIsAvailable: return new GCMAndStatusBarNotification_Handler_CrunchedContactIsAvailable(context, intent);
                    case PushMessageType.IWasCrunchedByContact: return new GCMAndStatusBarNotification_Handler_IWasCrunchedByContact(context, intent);
                    case PushMessageType.ContactUpdated: return new GCMNotification_Handler_ContactUpdated(context, intent);
                    case PushMessageType.SimpleMessage: return new GCMAndStatusBarNotification_Handler_SimpleMessage(context, intent);
                    case PushMessageType.UserAddedToWelvaFen: return new GCMAndStatusBarNotification_Handler_UserAddedToWelvaFen(context, intent);
                    case PushMessageType.UserRemovedFromWelvaFen: return new GCMNotification_Handler_UserRemovedFromWelvaFen(context, intent);
                    case PushMessageType.Nullable: return new GCMNotification_Handler_Nullable(context, intent);
                    case PushMessageType.TokenUpdated: return new GCMNotification_Handler_TokenUpdated(context, intent);
                    case PushMessageType.PleaseReconnect: return new GCMNotification_Handler_PleaseReconnect(context, intent);
                    case PushMessageType.UserAddedToWelvaFenSilently: return new GCMNotification_Handler_UserAddedToWelvaFen_Silently(context, intent);
                    case PushMessageType.SyncContacts: return new GCMNotification_Handler_SyncContacts(context, intent);
                    default: return new GCMNotification_Handler_Nullable(context, intent);
                }
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }

            return new GCMNotification_Handler_Nullable(context, intent);
        }
    }
}
