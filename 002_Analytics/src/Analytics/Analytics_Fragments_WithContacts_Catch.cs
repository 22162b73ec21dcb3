/*
 * Sends one fixed event per step of the Catch flow: opening and closing it, sending an official,
 * friendly or urgent message, and editing, saving or sending a private message. Every method looks
 * up its action through GetActionName and sends it under the inherited ActivitiesWithContact
 * category with no label and no extra dimensions, so the events differ only in their action text.
 * No state is kept, and the methods may be called in any order.
 */
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
    public class Analytics_Fragments_WithContacts_Catch : Analytics_Fragments_WithContacts
    {
        /// <summary>
        /// Hides the inherited TAG so the log lines below name this class.
        /// </summary>
        public const string TAG = "Analytics_Fragments_WithContacts_Catch";

        /// <summary>
        /// Sends action Button:Catch_Open; nothing in the event records which contact or screen it
        /// came from.
        /// </summary>
        public static void Catch_Opened()
        {
            Logger.i(TAG, "Catch_Opened Started");

            string eventAction = GetActionName(AnalyticsActionType.Catch_Open);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME
                      , eventAction, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "Catch_Opened Finished");
        }

        /// <summary>
        /// Sends Button:Catch_Close; no state is kept here, so pairing it with an earlier open is
        /// left to the reports.
        /// </summary>
        public static void Catch_Closed()
        {
            Logger.i(TAG, "Catch_Closed Started");

            string eventAction = GetActionName(AnalyticsActionType.Catch_Close);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME
                      , eventAction, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "Catch_Closed Finished");
        }

        /// <summary>
        /// Sends Button:Catch_Send_Official for the official message choice.
        /// </summary>
        public static void Catch_Sent_Official()
        {
            Logger.i(TAG, "Catch_Sent_Official Started");

            string eventAction = GetActionName(AnalyticsActionType.Catch_Send_Official);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME
                      , eventAction, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "Catch_Sent_Official Finished");
        }

        /// <summary>
        /// Sends Button:Catch_Send_Friendly, the friendly counterpart of the official event.
        /// </summary>
        public static void Catch_Sent_Friendly()
        {
            Logger.i(TAG, "Catch_Sent_Friendly Started");

            string eventAction = GetActionName(AnalyticsActionType.Catch_Send_Friendly);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME
                      , eventAction, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "Catch_Sent_Friendly Finished");
        }

        /// <summary>
        /// Sends Button:Catch_Send_Urgent, the third of the three preset message events.
        /// </summary>
        public static void Catch_Sent_Urgent()
        {
            Logger.i(TAG, "Catch_Sent_Urgent Started");

            string eventAction = GetActionName(AnalyticsActionType.Catch_Send_Urgent);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME
                      , eventAction, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "Catch_Sent_Urgent Finished");
        }

        /// <summary>
        /// Sends Button:Catch_Edit_Private_Message; editing, saving and sending the private message
        /// are three separate events.
        /// </summary>
        public static void Catch_Edited_Private_Message()
        {
            Logger.i(TAG, "Catch_Edited_Private_Message Started");

            string eventAction = GetActionName(AnalyticsActionType.Catch_Edit_Private_Message);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME
                      , eventAction, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "Catch_Edited_Private_Message Finished");
        }

        /// <summary>
        /// Sends Button:Catch_Save_Private_Message with no label, so the saved text itself is never
        /// reported.
        /// </summary>
        public static void Catch_Saved_Private_Message()
        {
            Logger.i(TAG, "Catch_Saved_Private_Message Started");

            string eventAction = GetActionName(AnalyticsActionType.Catch_Save_Private_Message);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME
                      , eventAction, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "Catch_Saved_Private_Message Finished");
        }

        /// <summary>
        /// Sends Button:Catch_Send_Private_Message, separate from the three preset send events.
        /// </summary>
        public static void Catch_Sent_Private_Message()
        {
            Logger.i(TAG, "Catch_Sent_Private_Message Started");

            string eventAction = GetActionName(AnalyticsActionType.Catch_Send_Private_Message);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME
                      , eventAction, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "Catch_Sent_Private_Message Finished");
        }
    }
}
