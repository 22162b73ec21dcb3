/*
 * Sends a single fixed analytics event, category OutsideNavigation and action
 * Button:Contact_Page_Enter, with no label and no extra custom dimensions, between start and
 * finish log lines.
 */
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
    public class Analytics_Contact_Details : Analytics_Base
    {
        public const string TAG = "Analytics_Contact_Details";
        public const string CONTACT_DETAILS_NAME = "OutsideNavigation";

        public static void EnterContactDetailsFromOutSide()
        {
            Logger.i(TAG, "EnterContactDetailsFromOutSide Started");

            SendEvent(CONTACT_DETAILS_NAME, "Button:Contact_Page_Enter", null, AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "EnterContactDetailsFromOutSide Finished");
        }
    }
}
