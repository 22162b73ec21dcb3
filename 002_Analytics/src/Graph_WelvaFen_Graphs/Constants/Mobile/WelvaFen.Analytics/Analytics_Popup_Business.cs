/*
 * Records user actions on a business call pop-up as analytics events under the category
 * "CallBusinessPopUp". Initialize takes an Android Service and fills the inherited MsKey and
 * s_Tracker. TrackScreen reports a screen view under the same name, and every other method sends
 * one event through SendEvent. Each event carries the label "Business Name" plus two dimension
 * pairs: the business name and an "Opened" or "Closed" string. The communication methods add a
 * third pair holding free text. MsKey and s_Tracker are inherited statics, so the other analytics
 * classes read and overwrite the same values.
 */
using Android.App;
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
    public class Analytics_Popup_Business : Analytics_Base
    {
        private const string TAG = "Analytics_Popup_Business";
        private const string s_CallPopUpName = "CallBusinessPopUp";
        /// <summary>
        /// This is sent as the event label on every event in this class, while the business name
        /// itself travels as a custom dimension value.
        /// </summary>
        private const string BUSINESS_NAME_PARAMETER_LABEL = "Business Name";
        /// <summary>
        /// The boolean open flag becomes one of these two strings before sending, since every
        /// dimension value argument here is a string: true maps to "Opened" and false to "Closed".
        /// </summary>
        private const string BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED = "Opened";
        private const string BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED = "Closed";

        /// <summary>
        /// MsKey is created from the service only while it is still null, so calling Initialize
        /// again, or after another analytics class has set the key, keeps the existing key.
        /// s_Tracker, by contrast, is replaced with a fresh tracker on every call.
        /// </summary>
        public static void Initialize(Service service)
        {
            Logger.i(TAG, "Initialize Started");

            MsKey = MsKey ?? CreateAnalyticsKey(service);
            s_Tracker = GoogleAnalyticsHelper.GetTracker(service);

            Logger.i(TAG, "Initialize Finished");
        }

        /// <summary>
        /// Reports a screen view named "CallBusinessPopUp", the same string that serves as the
        /// event category below.
        /// </summary>
        public static void TrackScreen()
        {
            Logger.i(TAG, "TrackScreen Started");

            SetScreenNameAndSendAppView(s_CallPopUpName);

            Logger.i(TAG, "TrackScreen Finished");
        }

        /// <summary>
        /// Sends "Auto:Open". With isBusinessOpenedNow false, the second dimension value is
        /// "Closed". A null businessName is forwarded as it is, with no check here.
        /// </summary>
        public static void AutoOpen(string businessName, bool isBusinessOpenedNow)
        {
            Logger.i(TAG, "AutoOpen Started");

            SendEvent(s_CallPopUpName, "Auto:Open", 
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "AutoOpen Finished");
        }

        /// <summary>
        /// Differs from SwipeClose only in the action string, "Button:Close" versus "Swipe:Close",
        /// which is what separates the two ways of closing in the sent data.
        /// </summary>
        public static void ButtonClose(string businessName, bool isBusinessOpenedNow)
        {
            Logger.i(TAG, "ButtonClose Started");

            SendEvent(s_CallPopUpName, "Button:Close",
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "ButtonClose Finished");
        }

        /// <summary>
        /// Sends "Button:Maximizing" with the same two dimensions as the closing events.
        /// </summary>
        public static void ButtonMaximizing(string businessName, bool isBusinessOpenedNow)
        {
            Logger.i(TAG, "ButtonMaximizing Started");

            SendEvent(s_CallPopUpName, "Button:Maximizing",
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "ButtonMaximizing Finished");
        }

        public static void SwipeClose(string businessName, bool isBusinessOpenedNow)
        {
            Logger.i(TAG, "SwipeClose Started");

            SendEvent(s_CallPopUpName, "Swipe:Close",
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "SwipeClose Finished");
        }

        /// <summary>
        /// From here on, the third dimension slot carries BusinessCommunicationActivity with the
        /// caller's text, which is forwarded without any check and may be null.
        /// </summary>
        public static void SendingSMSMessage(string businessName, bool isBusinessOpenedNow, string communicationActivityText)
        {
            Logger.i(TAG, "SendingSMSMessage Started");

            SendEvent(s_CallPopUpName, "Button:Send_SMS_Message",
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.BusinessCommunicationActivity, communicationActivityText);

            Logger.i(TAG, "SendingSMSMessage Finished");
        }

        /// <summary>
        /// Sends "Button:Send_Email" with the same three dimensions as the SMS event.
        /// </summary>
        public static void SendingEmailMessage(string businessName, bool isBusinessOpenedNow, string communicationActivityText)
        {
            Logger.i(TAG, "SendingSMSMessage Started");

            SendEvent(s_CallPopUpName, "Button:Send_Email",
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.BusinessCommunicationActivity, communicationActivityText);

            Logger.i(TAG, "SendingSMSMessage Finished");
        }

        /// <summary>
        /// Start and Stop share one shape. The action strings "Button:Start_Crunch_Follow_State"
        /// and "Button:Stop_Crunch_Follow_State" are the only difference between them.
        /// </summary>
        public static void Start_Crunch(string businessName, bool isBusinessOpenedNow, string communicationActivityText)
        {
            Logger.i(TAG, "Start_Crunch Started");

            SendEvent(s_CallPopUpName, "Button:Start_Crunch_Follow_State",
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.BusinessCommunicationActivity, communicationActivityText);

            Logger.i(TAG, "Start_Crunch Finished");
        }

        public static void Stop_Crunch(string businessName, bool isBusinessOpenedNow, string communicationActivityText)
        {
            Logger.i(TAG, "Stop_Crunch Started");

            SendEvent(s_CallPopUpName, "Button:Stop_Crunch_Follow_State",
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.BusinessCommunicationActivity, communicationActivityText);

            Logger.i(TAG, "Stop_Crunch Finished");
        }

        /// <summary>
        /// Sends "Button:Call". For example, a call to a closed business yields the dimension
        /// values businessName, "Closed" and communicationActivityText, in that order.
        /// </summary>
        public static void CallingNumber(string businessName, bool isBusinessOpenedNow, string communicationActivityText)
        {
            Logger.i(TAG, "Calling Started");

            SendEvent(s_CallPopUpName, "Button:Call",
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.BusinessCommunicationActivity, communicationActivityText);

            Logger.i(TAG, "Calling Finished");
        }

        /// <summary>
        /// Sends "Button:Navigate" with the same three dimensions as the other communication
        /// events.
        /// </summary>
        public static void NavigatingToAddress(string businessName, bool isBusinessOpenedNow, string communicationActivityText)
        {
            Logger.i(TAG, "Navigating Started");

            SendEvent(s_CallPopUpName, "Button:Navigate",
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.BusinessCommunicationActivity, communicationActivityText);

            Logger.i(TAG, "Navigating Finished");
        }

        /// <summary>
        /// Sends "Button:Link", the last of the communication events, with the same three-dimension
        /// payload.
        /// </summary>
        public static void OpeningLink(string businessName, bool isBusinessOpenedNow, string communicationActivityText)
        {
            Logger.i(TAG, "OpeningLink Started");

            SendEvent(s_CallPopUpName, "Button:Link",
                BUSINESS_NAME_PARAMETER_LABEL, AnalyticsCustomDimension.BusisnessName, businessName,
                AnalyticsCustomDimension.BusinessIsOpenedNow, isBusinessOpenedNow ? BUSINESS_AVAILABILITY_PARAMETER_VALUE_OPENED : BUSINESS_AVAILABILITY_PARAMETER_VALUE_CLOSED,
                AnalyticsCustomDimension.BusinessCommunicationActivity, communicationActivityText);

            Logger.i(TAG, "OpeningLink Finished");
        }
    }
}
