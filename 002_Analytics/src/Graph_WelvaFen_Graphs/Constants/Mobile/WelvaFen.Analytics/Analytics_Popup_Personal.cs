/*
 * Records events from a personal call pop-up under the category "CallPopUp", using the same
 * Initialize and TrackScreen pattern as the business pop-up. Every event here sends a null label
 * and None for all three dimensions, so the action string, such as "Auto:CrunchOffered", is the
 * only detail each event carries.
 */
using WelvaFen.Helpers;
using Service = Android.App.Service;

namespace WelvaFen.Analytics
{
    public class Analytics_Popup_Personal : Analytics_Base
    {
        private const string TAG = "Analytics_Popup_Personal";
        private const string c_CallPopUpName = "CallPopUp";

        /// <summary>
        /// MsKey is created only while it is still null, but s_Tracker is always replaced with a
        /// new tracker from the given service.
        /// </summary>
        public static void Initialize(Service service)
        {
            Logger.i(TAG, "Initialize Started");

            MsKey = MsKey ?? CreateAnalyticsKey(service);
            s_Tracker = GoogleAnalyticsHelper.GetTracker(service);

            Logger.i(TAG, "Initialize Finished");
        }

        public static void TrackScreen()
        {
            Logger.i(TAG, "TrackScreen Started");

            SetScreenNameAndSendAppView(c_CallPopUpName);

            Logger.i(TAG, "TrackScreen Finished");
        }

        public static void AutoOpen()
        {
            Logger.i(TAG, "AutoOpen Started");

            SendEvent(c_CallPopUpName, "Auto:Open", 
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "AutoOpen Finished");
        }

        /// <summary>
        /// Uses the "Auto:" prefix like AutoOpen, while the remaining two events use "Button:".
        /// </summary>
        public static void AutoCrunchOffered()
        {
            Logger.i(TAG, "AutoCrunchOffered Started");

            SendEvent(c_CallPopUpName, "Auto:CrunchOffered",
                null ,AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "AutoCrunchOffered Finished");
        }

        public static void ButtonClose()
        {
            Logger.i(TAG, "ButtonClose Started");

            SendEvent(c_CallPopUpName, "Button:Close", 
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "ButtonClose Finished");
        }

        /// <summary>
        /// Sends "Button:Contact_Page_Enter". The method name and the action text differ, so search
        /// for the action string when matching sent data to code.
        /// </summary>
        public static void EnterContactDetailsFromPopUp()
        {
            Logger.i(TAG, "EnterContactDetailsFromPopUp Started");

            SendEvent(c_CallPopUpName, "Button:Contact_Page_Enter", 
                null, AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null,
                AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "EnterContactDetailsFromPopUp Finished");
        }
    }
}
