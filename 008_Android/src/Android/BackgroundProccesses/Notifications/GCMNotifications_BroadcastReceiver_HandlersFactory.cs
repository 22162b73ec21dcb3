/*
 * Maps each incoming push intent to the handler for its message type. The type is read as text
 * from the messagetype extra and parsed by name into the shared PushMessageType enum. Each known
 * value builds its handler from the same context and intent. The intent service calls Handle on
 * whatever is returned, and a null return means the message is dropped.
 */
using Android.Content;
using SharedCommuncationObjects;
using WelvaFen.Helpers;
using SharedCommuncationObjects._3RdPartyCommunication;

namespace WelvaFen.Notifications
{
	class GCMNotifications_BroadcastReceiver_HandlersFactory
	{
		//**********************************************
	    private const string TAG = "GCMNotifications_BroadcastReceiver_HandlersFactory";
		//**********************************************
		//*********************************
		//  private constants
		//*********************************

        private const string MESSAGE_TYPE = "messagetype";

        /// <summary>
        /// Returns null only when reading or parsing the type throws, and the error is logged and
        /// reported. This happens, for example, when the extra is missing, since Enum.Parse rejects
        /// null, or when the text names no enum member.
        /// </summary>
        public static GCMNotification_BaseHandler GetNotificationHandler(Context context, Intent intent)
        {
            Logger.i(TAG, "GetNotificationHandler Started");
            GCMNotification_BaseHandler handler = null;

            try
            {
                string messageTypeString = intent.GetStringExtra(MESSAGE_TYPE);
                // Enum.Parse matches names case-sensitively, so "Crunched" selects the crunched
                // handler but "crunched" throws. It also accepts numeric strings, so a number that
                // matches no member parses without error and reaches the default case.
                var messageTypeEnum = (PushMessageType)System.Enum.Parse(typeof(PushMessageType), messageTypeString);
                switch (messageTypeEnum)
                {
                    case PushMessageType.CrunchedContactIsAvailable:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: CrunchedContactIsAvailable");
                        handler = new GCMAndStatusBarNotification_Handler_CrunchedContactIsAvailable(context, intent);
                        break;
                    case PushMessageType.Crunched:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: Crunched");
                        handler = new GCMAndStatusBarNotification_Handler_IWasCrunchedByContact(context, intent);
                        break;
                    // StateUpdated goes to the contact-updated handler, which reads the number and
                    // the new state from the message and UpdatedState extras.
                    case PushMessageType.StateUpdated:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: StateUpdated");
                        handler = new GCMNotification_Handler_ContactUpdated(context, intent);
                        break;
                    case PushMessageType.SimpleMessage:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: SimpleMessage");
                        handler = new GCMAndStatusBarNotification_Handler_SimpleMessage(context, intent);
                        break;
                    // UserAddedToWelvaFen and UserAddedSilentlyToWelvaFen are separate types with
                    // separate handlers. The silent one only updates contacts and broadcasts, with
                    // no notification code of its own.
                    case PushMessageType.UserAddedToWelvaFen:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: UserAddedToWelvaFen");
                        handler = new GCMAndStatusBarNotification_Handler_UserAddedToWelvaFen(context, intent);
                        break;
                    // ContactsUninstalled goes to the user-removed handler, which deletes the
                    // listed numbers locally and broadcasts each one.
                    case PushMessageType.ContactsUninstalled:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: ContactsUninstalled");
                        handler = new GCMNotification_Handler_UserRemovedFromWelvaFen(context, intent);
                        break;
                    // Custom messages get the do-nothing handler, so they are accepted and
                    // ignored.
                    case PushMessageType.Custom:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: Custom (Nullable)");
                        handler = new GCMNotification_Handler_Nullable(context, intent);
                        break;
                    case PushMessageType.TokenUpdate:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: TokenUpdate");
                        handler = new GCMNotification_Handler_TokenUpdated(context, intent);
                        break;
                    case PushMessageType.PleaseReconnect:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: PleaseReconnect");
                        handler = new GCMNotification_Handler_PleaseReconnect(context, intent);
                        break;
                    case PushMessageType.UserAddedSilentlyToWelvaFen:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: UserAddedSilentlyToWelvaFen");
                        handler = new GCMNotification_Handler_UserAddedToWelvaFen_Silently(context, intent);
                        break;
                    //*****************************
                    case PushMessageType.SyncContacts:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: SyncContacts");
                        handler = new GCMNotification_Handler_SyncContacts(context, intent);
                        break;
                    //*****************************
                    case PushMessageType.ResyncBusinessNumbers:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: ResyncBusinessNumbers");
                        handler = new GCMNotification_Handler_ResyncBusinessNumbers(context, intent);
                        break;
                    // Any parsed value without a case here, including an undefined number, gets
                    // the do-nothing handler rather than null, so the service still completes
                    // normally.
                    default:
                        Logger.i(TAG, "GetNotificationHandler - Creating Handler: Nullable (default)");
                        handler = new GCMNotification_Handler_Nullable(context, intent);
                        break;

                }
            }
            catch (System.Exception e)
            {
                Logger.e(TAG, "GetNotificationHandler Failed", e);
                Raygun.SendHandledException(e);
            }
            Logger.i(TAG, "GetNotificationHandler Finished");
            return handler;
        }
	}
}
