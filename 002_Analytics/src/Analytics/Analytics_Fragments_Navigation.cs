/*
 * Reports moves between the main fragments and jumps into sub-pages, all under the
 * InsideNavigation category. Navigation keeps the last window type in static state, so each move
 * after the first is sent with the previous tab as a PreviousTab dimension. InsideNavigation sends
 * a fixed action per sub-page with no dimensions.
 */
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
    public class Analytics_Fragments_Navigation : Analytics_Fragments_Base
    {
        private const string TAG = "Analytics_Fragments_Navigation";
        private const string NAVIGATION_NAME = "InsideNavigation";
        /// <summary>
        /// Both fields start in the no-previous-window state, which makes the first Navigation call
        /// only record its window.
        /// </summary>
        private static bool isFirstTimeNavigationHappens = true;
        private static int m_PreviousFragmentPosition = -1;

        public static void Navigation(AnalyticsWindowType analyticsWindowType)
        {
            Logger.i(TAG, "Navigation Started");

            // Example: Contacts then Dialer sends nothing for Contacts, then action and label
            // Button:Dialer_Tab_Enter with PreviousTab Button:Contacts_Tab_Enter.
            if (m_PreviousFragmentPosition != -1 && !isFirstTimeNavigationHappens)
            {
                string screenName = GetAnalyticsWindowName(analyticsWindowType);
                // The stored int is cast back to the enum, so it must be a value written at the
                // end of an earlier call.
                string previousScreenName = GetAnalyticsWindowName((AnalyticsWindowType)m_PreviousFragmentPosition);

                SendEvent(NAVIGATION_NAME
                            , Analytics_Fragments_Base.GetAnalyticsWindowName(analyticsWindowType)
                            , Analytics_Fragments_Base.GetAnalyticsWindowName(analyticsWindowType)
                            , AnalyticsCustomDimension.PreviousTab
                            , previousScreenName
                            , AnalyticsCustomDimension.None
                            , null
                            , AnalyticsCustomDimension.None
                            , null);
            }

            isFirstTimeNavigationHappens = false;
            // Recorded even when no event was sent, so the next call compares against this window.
            m_PreviousFragmentPosition = (int)analyticsWindowType;

            Logger.i(TAG, "Navigation Finished");
        }

        public static void InsideNavigation(AnalyticsWindowType analyticsWindowType)
        {
            Logger.i(TAG, "InsideNavigation Started");
            string eventAction = GetInsideNavigationActionName(analyticsWindowType);

            SendEvent(NAVIGATION_NAME
                       , eventAction
                       , null, AnalyticsCustomDimension.None
                       , null, AnalyticsCustomDimension.None
                       , null, AnalyticsCustomDimension.None
                       , null);

            Logger.i(TAG, "InsideNavigation Finished");
        }

        /// <summary>
        /// Only five sub-pages are mapped; any other type yields an empty action that
        /// InsideNavigation still sends.
        /// </summary>
        static string GetInsideNavigationActionName(AnalyticsWindowType windowType)
        {
            switch (windowType)
            {
                case AnalyticsWindowType.Contacts_Invitation:
                    return "Button:Contacts_Invitation_Page_Enter";

                case AnalyticsWindowType.Main_Invitation:
                    return "Button:Main_Invitation_Page_Enter";

                case AnalyticsWindowType.Preferences_Setting:
                    return "Button:Preferences_Settings_Page_Enter";

                case AnalyticsWindowType.Privacy_Setting:
                    return "Button:Privacy_Settings_Page_Enter";

                case AnalyticsWindowType.Tutorial:
                    return "Button:Tutorial";

                default:
                    return string.Empty;
            }
        }
    }
}
