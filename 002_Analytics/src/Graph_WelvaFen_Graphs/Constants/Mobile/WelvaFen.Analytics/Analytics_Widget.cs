/*
 * Records taps and automatic events from a notifications widget under the category
 * "NotificationsWidget". Initialize takes an Android Service, creates MsKey only if none exists
 * yet, and always replaces s_Tracker. Each other method sends one fixed action string through
 * SendEvent with a null label and None for all three dimensions. Unlike the business pop-up, no
 * contact or business details are attached, so two calls to the same method pass identical
 * arguments. There is no TrackScreen here, so the widget reports no screen view of its own.
 */
using WelvaFen.Helpers;
using Service = Android.App.Service;

namespace WelvaFen.Analytics
{
    public class Analytics_Widget : Analytics_Base
    {
        private const string TAG = "Analytics_Widget";
        /// <summary>
        /// Despite the s_ prefix, this is a constant; it is the category for every event in the
        /// class.
        /// </summary>
        private const string s_NotificationWidgetName = "NotificationsWidget";

        public static void Initialize(Service service)
        {
            Logger.i(TAG, "Initialize Started");

            MsKey = MsKey ?? CreateAnalyticsKey(service);
            s_Tracker = GoogleAnalyticsHelper.GetTracker(service);

            Logger.i(TAG, "Initialize Finished");
        }

        /// <summary>
        /// This is the only "Auto:" event here; all the others use the "Button:" prefix.
        /// </summary>
        public static void AutoOpen()
        {
            Logger.i(TAG, "AutoOpen Started");

            SendEvent(s_NotificationWidgetName, "Auto:Open",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "AutoOpen Finished");
        }

        /// <summary>
        /// The method name and the action text differ. This sends "Button:Open_Subactions_Bar", and
        /// CloseContactDetails sends the matching "Button:Close_Subactions_Bar".
        /// </summary>
        public static void OpenedContactDetails()
        {
            Logger.i(TAG, "OpenedContactDetails Started");

            SendEvent(s_NotificationWidgetName, "Button:Open_Subactions_Bar",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "OpenedContactDetails Finished");
        }

        public static void CloseContactDetails()
        {
            Logger.i(TAG, "CloseContactDetails Started");

            SendEvent(s_NotificationWidgetName, "Button:Close_Subactions_Bar",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "CloseContactDetails Finished");
        }

        /// <summary>
        /// The action "Button:Call" matches the business pop-up's call action string, but the
        /// category "NotificationsWidget" keeps the two apart.
        /// </summary>
        public static void CallContact()
        {
            Logger.i(TAG, "CallContact Started");

            SendEvent(s_NotificationWidgetName, "Button:Call",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "CallContact Finished");
        }

        /// <summary>
        /// The messaging actions are "Button:Send_SMS_Message", "Button:Send_Email" and
        /// "Button:Send_Whatsapp_Message". The first two repeat the business pop-up's strings.
        /// </summary>
        public static void SendSMSToContact()
        {
            Logger.i(TAG, "SendSMSToContact Started");

            SendEvent(s_NotificationWidgetName, "Button:Send_SMS_Message",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "SendSMSToContact Finished");
        }

        public static void SendEmailToContact()
        {
            Logger.i(TAG, "SendEmailToContact Started");

            SendEvent(s_NotificationWidgetName, "Button:Send_Email",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "SendEmailToContact Finished");
        }

        public static void SendWhatsAppToContact()
        {
            Logger.i(TAG, "SendWhatsAppToContact Started");

            SendEvent(s_NotificationWidgetName, "Button:Send_Whatsapp_Message",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "SendWhatsAppToContact Finished");
        }

        /// <summary>
        /// Start and stop crunching reuse the business pop-up's Start and Stop
        /// "_Crunch_Follow_State" action strings, under this class's category.
        /// </summary>
        public static void StartCrunchingContact()
        {
            Logger.i(TAG, "StartCrunchingContact Started");

            SendEvent(s_NotificationWidgetName, "Button:Start_Crunch_Follow_State",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "StartCrunchingContact Finished");
        }

        public static void StopCrunchingContact()
        {
            Logger.i(TAG, "StopCrunchingContact Started");

            SendEvent(s_NotificationWidgetName, "Button:Stop_Crunch_Follow_State",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "StopCrunchingContact Finished");
        }

        /// <summary>
        /// Sends "Button:More_Contacts" with no extra data.
        /// </summary>
        public static void OpenedMoreContacts()
        {
            Logger.i(TAG, "OpenedMoreContacts Started");

            SendEvent(s_NotificationWidgetName, "Button:More_Contacts",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "OpenedMoreContacts Finished");
        }

        /// <summary>
        /// Sends "Button:Preferences_Settings_Page_Enter". ChangedShowHideWidgetSettings below
        /// sends "Button:Change_Display_Settings" and carries no record of which setting was
        /// chosen.
        /// </summary>
        public static void OpenedSettings()
        {
            Logger.i(TAG, "OpenedSettings Started");

            SendEvent(s_NotificationWidgetName, "Button:Preferences_Settings_Page_Enter",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "OpenedSettings Finished");
        }

        public static void ChangedShowHideWidgetSettings()
        {
            Logger.i(TAG, "ChangedShowHideWidgetSettings Started");

            SendEvent(s_NotificationWidgetName, "Button:Change_Display_Settings",
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "ChangedShowHideWidgetSettings Finished");
        }
    }
}
