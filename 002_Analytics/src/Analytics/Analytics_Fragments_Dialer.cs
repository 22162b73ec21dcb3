/*
 * Sends dialer events under the InsideDialer category, each tagged with the Dialer tab name
 * Button:Dialer_Tab_Enter as the TabName dimension; one call marks typing a number and the other
 * marks picking a suggested contact.
 */
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
    public class Analytics_Fragments_Dialer : Analytics_Fragments_Base
    {
        public const string TAG = "Analytics_Fragments_Dialer";
        public const string DIALER_NAME = "InsideDialer";

        public static void DialerDialing()
        {
            Logger.i(TAG, "DialerDialing Started");

            string screenName = GetAnalyticsWindowName(AnalyticsWindowType.Dialer);

            SendEvent(DIALER_NAME, "TextInsert:Pone_Number_Dialing", null, AnalyticsCustomDimension.TabName, screenName, AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "DialerDialing Finished");
        }

        public static void DialerAutoComplete(int length)
        {
            Logger.i(TAG, "DialerAutoComplete Started");

            string screenName = GetAnalyticsWindowName(AnalyticsWindowType.Dialer);

            // The label carries length as text, e.g. 7 becomes "7".
            SendEvent(DIALER_NAME, "Button:Choose_Proposed_Contact", length.ToString(), AnalyticsCustomDimension.TabName, screenName, AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "DialerAutoComplete Finished");
        }
    }
}
