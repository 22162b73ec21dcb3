/*
 * Sends personal-state events under the PersonalStateUpdate category and turns the action enum
 * into its button text. One call adds the window's tab name and optional text, and the other sends
 * the action alone.
 */
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
    public class Analytics_Fragments_UpdateWelvaFen : Analytics_Fragments_Base
    {
        public const string TAG = "Analytics_Fragments_UpdateWelvaFen";
        public const string UPDATE_WELVAFEN_NAME = "PersonalStateUpdate";

        public static void PersonalStateUpdate(AnalyticsWindowType analyticsWindowType, AnalyticsUpdateWelvaFenActionType action, string text = null)
        {
            Logger.i(TAG, "PersonalStateUpdate Started");

            string screenName = GetAnalyticsWindowName(analyticsWindowType);
            // Values without a case give an empty action, which is still sent.
            string eventAction = GetPersonalStateActionName(action);

            // SendEvent drops a null or empty text, so a colour change without text is sent with
            // no label.
            SendEvent(UPDATE_WELVAFEN_NAME , eventAction, text
                        , AnalyticsCustomDimension.TabName
                        , screenName, AnalyticsCustomDimension.None
                        , null, AnalyticsCustomDimension.None
                        , null);

            Logger.i(TAG, "PersonalStateUpdate Finished");
        }

        public static void OpenPersonalStateUpdate(AnalyticsUpdateWelvaFenActionType action)
        {
            Logger.i(TAG, "OpenPersonalStateUpdate Started");

            string eventAction = GetPersonalStateActionName(action);

            // No window is known here, so no TabName dimension is set.
            SendEvent(UPDATE_WELVAFEN_NAME , eventAction, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null
                      , AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "OpenPersonalStateUpdate Finished");
        }
    }
}
