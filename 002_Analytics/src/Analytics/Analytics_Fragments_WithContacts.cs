/*
 * Sends contact, search and invite events, all under the ActivitiesWithContact category, which the
 * Catch helpers also reuse through inheritance. Each method maps an action enum through
 * GetActionName. The methods differ only in what they put in the label and whether they add the
 * window's name as a TabName or ContactType dimension. This class keeps no state of its own, so
 * call order does not matter.
 */
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
    public class Analytics_Fragments_WithContacts : Analytics_Fragments_Base
    {
        public const string TAG = "Analytics_Fragments_WithContacts";
        /// <summary>
        /// Public constant that also serves as the category for the Catch subclass.
        /// </summary>
        public const string FRAGMENT_WITH_CONTACT_NAME = "ActivitiesWithContact";
        /// <summary>
        /// The screen name goes into the label here, not into a dimension, e.g. Contacts with
        /// OpenSearch gives action Button:Open_Search and label Button:Contacts_Tab_Enter.
        /// </summary>
        public static void SearchAction(AnalyticsWindowType analyticsWindowType, AnalyticsActionType action)
        {
            Logger.i(TAG, "SearchAction Started");

            string eventAction = GetActionName(action);
            string screenName = GetAnalyticsWindowName(analyticsWindowType);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME
                           , eventAction
                           , screenName
                           , AnalyticsCustomDimension.None
                           , null, AnalyticsCustomDimension.None
                           , null, AnalyticsCustomDimension.None
                           , null);

            Logger.i(TAG, "SearchAction Finished");
        }

        /// <summary>
        /// Sends only the mapped action with no label or dimensions, so the screen is not recorded.
        /// </summary>
        public static void CleanSearchAction(AnalyticsActionType action)
        {
            Logger.i(TAG, "CleanSearchAction Started");

            string eventAction = GetActionName(action);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME, eventAction, null
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null);
            Logger.i(TAG, "CleanSearchAction Finished");
        }

        /// <summary>
        /// Always reports CloseSearch; the Back_Button label is the only thing that tells it apart
        /// from a close through the on-screen button.
        /// </summary>
        public static void CloseSearchAction_ThroughBackOfDevice()
        {
            Logger.i(TAG, "CloseSearchAction_ThroughBackOfDevice Started");

            string eventAction = GetActionName(AnalyticsActionType.CloseSearch);

            // All three dimension slots are None, so only the key and contact-count dimensions
            // that SendEvent always sets go out.
            SendEvent(FRAGMENT_WITH_CONTACT_NAME, eventAction, "Back_Button"
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null);
            Logger.i(TAG, "CloseSearchAction_ThroughBackOfDevice Finished");
        }

        /// <summary>
        /// Mirrors the back-button variant and is told apart only by the Close_Search_Button label.
        /// </summary>
        public static void CloseSearchAction_ThroughCloseSearchButton()
        {
            Logger.i(TAG, "CloseSearchAction_ThroughCloseSearchButton Started");

            string eventAction = GetActionName(AnalyticsActionType.CloseSearch);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME, eventAction, "Close_Search_Button"
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null);
            Logger.i(TAG, "CloseSearchAction_ThroughCloseSearchButton Finished");
        }

        /// <summary>
        /// The fixed label Choose_Recommended_Action separates these events from ActionTaken events
        /// with the same action and tab.
        /// </summary>
        public static void SuggestedAction(AnalyticsWindowType analyticsWindowType, AnalyticsActionType action)
        {
            Logger.i(TAG, "SuggestedAction Started");

            string screenName = GetAnalyticsWindowName(analyticsWindowType);
            string eventAction = GetActionName(action);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME, eventAction, "Choose_Recommended_Action"
                                                            , AnalyticsCustomDimension.TabName
                                                            , screenName
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null);
            Logger.i(TAG, "SuggestedAction Finished");
        }

        /// <summary>
        /// Sends the action's enum name as the label and the window name as TabName, e.g. Call on
        /// Recents gives action Button:Call, label Call and TabName Button:Recents_Tab_Enter.
        /// </summary>
        public static void ActionTaken(AnalyticsWindowType analyticsWindowType, AnalyticsActionType action, string label)
        {
            Logger.i(TAG, "ActionTaken Started");

            string screenName = GetAnalyticsWindowName(analyticsWindowType);
            string eventAction = GetActionName(action);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME, eventAction, action.ToString()
                                                            , AnalyticsCustomDimension.TabName
                                                            , screenName
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null);
            Logger.i(TAG, "ActionTaken Finished");
        }

        /// <summary>
        /// Builds the same event as the three-argument overload, so the two overloads cannot be
        /// told apart in the reports.
        /// </summary>
        public static void ActionTaken(AnalyticsWindowType analyticsWindowType, AnalyticsActionType action)
        {
            Logger.i(TAG, "ActionTaken Started");

            string eventAction = GetActionName(action);
            string screenName = GetAnalyticsWindowName(analyticsWindowType);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME, eventAction, action.ToString()
                                                            , AnalyticsCustomDimension.TabName
                                                            , screenName
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null);

            Logger.i(TAG, "ActionTaken Finished");
        }

        /// <summary>
        /// extra drives two choices: GetActionName picks the existing-number text for AddNewContact
        /// when extra has content, and the ContactType dimension is added whenever extra is not
        /// null. An empty string therefore gives the general add action with an empty ContactType
        /// value.
        /// </summary>
        public static void ContactActivities(AnalyticsActionType action, string extra, AnalyticsWindowType analyticsWindowType)
        {
            Logger.i(TAG, "ContactActivities Started");

            // Only AddNewContact reads extra; for every other action it affects just the dimension
            // below.
            string eventAction = GetActionName(action, extra);
            string screenName = GetAnalyticsWindowName(analyticsWindowType);

            // Unlike ActionTaken, this puts the window name in the label and sends no TabName
            // dimension.
            SendEvent(FRAGMENT_WITH_CONTACT_NAME, eventAction, screenName
                                                            , (extra == null) ? AnalyticsCustomDimension.None : AnalyticsCustomDimension.ContactType
                                                            , extra
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null);
            Logger.i(TAG, "ContactActivities Finished");
        }

        /// <summary>
        /// Plain invite event with no label or dimensions, e.g. InviteAll gives Button:Invite_All.
        /// </summary>
        public static void InviteAction(AnalyticsActionType action)
        {
            Logger.i(TAG, "InviteAction Started");

            string eventAction = GetActionName(action);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME, eventAction, null
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null);
            Logger.i(TAG, "InviteAction Finished");
        }

        /// <summary>
        /// SendEvent drops a null or empty label, so in that case this matches InviteAction.
        /// </summary>
        public static void InviteActionWithLabel(AnalyticsActionType action, string label)
        {
            Logger.i(TAG, "InviteActionWithLable Started");

            string eventAction = GetActionName(action);

            SendEvent(FRAGMENT_WITH_CONTACT_NAME, eventAction, label
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null
                                                            , AnalyticsCustomDimension.None
                                                            , null);
            Logger.i(TAG, "InviteActionWithLable Finished");
        }
    }
}
