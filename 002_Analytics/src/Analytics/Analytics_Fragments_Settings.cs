/*
 * Sends settings events under the PersonalSetting category, with the screen name from
 * GetAnalyticsWindowName as the TabName dimension: one call for general setting actions and one
 * for preference checkboxes.
 */
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
    public class Analytics_Fragments_Settings : Analytics_Fragments_Base
    {
        public const string TAG = "Analytics_Fragments_Settings";
        public const string SETTINGS_NAME = "PersonalSetting";

        public static void SettingActionTaken(AnalyticsWindowType analyticsWindowType, AnalyticsActionType action)
        {
            Logger.i(TAG, "SettingActionTaken Started");

            string screenName = GetAnalyticsWindowName(analyticsWindowType);
            string eventAction =  GetActionName(action);

            // The label is the enum's own name, e.g. ChangeLanguage, sent alongside the
            // DropdownList:Change_Language action.
            SendEvent(SETTINGS_NAME , eventAction, action.ToString()
                        , AnalyticsCustomDimension.TabName
                        , screenName, AnalyticsCustomDimension.None
                        , null, AnalyticsCustomDimension.None
                        , null);

            Logger.i(TAG, "SettingActionTaken Finished");
        }

        public static void Preferences(AnalyticsSettingsActionType action, bool hidden)
        {
            Logger.i(TAG, "Preferences Started");

            // Always tagged with the Preferences screen, Button:Setting_Privacy_Page_Enter,
            // whatever page the caller is on.
            string screenName = GetAnalyticsWindowName(AnalyticsWindowType.Preferences);
            // The checkbox state is passed to the lookup, but it reaches the event only as the
            // label, True or False.
            string eventAction = GetPreferencesActionName(action, hidden);

            SendEvent(SETTINGS_NAME , eventAction, hidden.ToString()
                        , AnalyticsCustomDimension.TabName
                        , screenName, AnalyticsCustomDimension.None
                        , null, AnalyticsCustomDimension.None
                        , null);

            Logger.i(TAG, "Preferences Finished");
        }
    }
}
