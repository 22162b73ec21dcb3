/*
 * Provides the shared lookups that turn window and action enums into the fixed event strings sent
 * to Google Analytics, plus the one-time setup of the tracker and user key. Initialize binds the
 * static tracker and key that every send path uses, so it must run before any event or page view.
 * Subclasses call the protected name helpers and pass the results to SendEvent as the action, the
 * label or a custom dimension value. Each lookup falls back to an empty string for values it does
 * not list, while Track_Page and Track_Tab build screen names straight from the enum's text and
 * send an app view.
 */
using Android.App;
using WelvaFen.Helpers;
using System;

namespace WelvaFen.Analytics
{
    public class Analytics_Fragments_Base : Analytics_Base
    {
        /// <summary>
        /// Every window name is wrapped in this pattern, so each result starts with Button: and
        /// ends with _Enter.
        /// </summary>
        const string NavigationFormat = "Button:{0}_Enter";

        /// <summary>
        /// Must run before any Track_ call or SendEvent, since both use the static tracker set
        /// here. A new key is computed only when MsKey has nothing in memory and no non-zero stored
        /// value; otherwise the existing key is kept across launches.
        /// </summary>
        public static void Initialize(Activity mainActivity)
        {
            // Assigning through the MsKey setter also writes the key to shared preferences, so a
            // zero from CreateAnalyticsKey is stored as zero and computed again on the next
            // launch.
            MsKey = MsKey ?? CreateAnalyticsKey(mainActivity);

            s_Tracker = GoogleAnalyticsHelper.GetTracker(mainActivity);
        }

        /// <summary>
        /// Maps a window type to its action text, e.g. Dialer gives Button:Dialer_Tab_Enter and
        /// Update gives Button:PersonalState_Page_Enter. Subclasses use the result as an event
        /// action, as a label, or as the TabName or PreviousTab dimension value.
        /// </summary>
        protected static string GetAnalyticsWindowName(AnalyticsWindowType analyticsWindowType)
        {
            // Window types with no case below keep this empty value, which produces Button:_Enter
            // rather than an exception.
            string navigationEvent = string.Empty;

            switch (analyticsWindowType)
            {
                case AnalyticsWindowType.WelvaFen:
                    navigationEvent = "WelvaFen_Tab";
                    break;

                case AnalyticsWindowType.Contacts:
                    navigationEvent = "Contacts_Tab";
                    break;

                case AnalyticsWindowType.Recents:
                    navigationEvent = "Recents_Tab";
                    break;

                case AnalyticsWindowType.Dialer:
                    navigationEvent = "Dialer_Tab";
                    break;

                case AnalyticsWindowType.Preferences:
                    navigationEvent = "Setting_Privacy_Page";
                    break;

                case AnalyticsWindowType.ContactDetails:
                    navigationEvent = "ContactDetails_Page";
                    break;

                case AnalyticsWindowType.MyProfile:
                    navigationEvent = "MyProfile_Page";
                    break;

                case AnalyticsWindowType.Update:
                    navigationEvent = "PersonalState_Page";
                    break;

                case AnalyticsWindowType.Popup:
                    navigationEvent = "PopupCall";
                    break;

                case AnalyticsWindowType.PrivacyList:
                    navigationEvent = "Blocked_List_Page";
                    break;

                case AnalyticsWindowType.Help:
                    navigationEvent = "Help";
                    break;

                case AnalyticsWindowType.WriteUs:
                    navigationEvent = "Write_Us";
                    break;

                case AnalyticsWindowType.Privacy_Setting:
                    navigationEvent = "Privacy_Setting_Page";
                    break;

                case AnalyticsWindowType.Preferences_Setting:
                    navigationEvent = "Preferences_Setting_Page";
                    break;

                case AnalyticsWindowType.Main_Invitation:
                    navigationEvent = "Main_Invitation_Page";
                    break;

                case AnalyticsWindowType.Contacts_Invitation:
                    navigationEvent = "Contacts_Invitation_Page";
                    break;
                case AnalyticsWindowType.RateUs:
                    navigationEvent = "Rate_Us";
                    break;
                case AnalyticsWindowType.Tutorial:
                    navigationEvent = "Tutorial";
                    break;
            }

            return String.Format(NavigationFormat, navigationEvent);
        }

        /// <summary>
        /// Turns a personal-state action into its button text; the four colour values differ only
        /// in the colour suffix, and any unlisted value gives an empty action that is still sent.
        /// </summary>
        protected static string GetPersonalStateActionName(AnalyticsUpdateWelvaFenActionType action, string extra = null)
        {
            switch (action)
            {
                case AnalyticsUpdateWelvaFenActionType.Green:
                    return "Button:Change_Color_State_Green";

                case AnalyticsUpdateWelvaFenActionType.Orange:
                    return "Button:Change_Color_State_Orange";

                case AnalyticsUpdateWelvaFenActionType.Red:
                    return "Button:Change_Color_State_Red";

                case AnalyticsUpdateWelvaFenActionType.White:
                    return "Button:Change_Color_State_White";

                case AnalyticsUpdateWelvaFenActionType.TextUpdate:
                    return "Button:Complete_Verbal_State";

                case AnalyticsUpdateWelvaFenActionType.OpenPersonalUpdatePopup:
                    return "Button:Opening_Personal_Update_Popup";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The returned text depends only on the setting kind; Preferences in the settings helper
        /// sends the checkbox state separately as the label.
        /// </summary>
        protected static string GetPreferencesActionName(AnalyticsSettingsActionType action, bool active, string extra = null)
        {
            switch (action)
            {
                case AnalyticsSettingsActionType.Battery:
                    return "CheckBox:Change_Battery_State_Permissions";

                case AnalyticsSettingsActionType.Ringer:
                    return "CheckBox:Change_Sound_State_Permissions";

                case AnalyticsSettingsActionType.StateColor:
                    return "CheckBox:Change_Color_State_Permissions";

                case AnalyticsSettingsActionType.NotAvailable:
                    return "CheckBox:Change_NotAvailable_State_Permissions";

                case AnalyticsSettingsActionType.TimeZone:
                    return "CheckBox:Change_TimeZone_State_Permissions";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Central lookup for the contact, search, invite and Catch button actions used by the
        /// WithContacts helpers; unlisted values give an empty action.
        /// </summary>
        protected static string GetActionName(AnalyticsActionType action, string extra = null)
        {
            switch (action)
            {
                case AnalyticsActionType.AddNewContact:
                    // A null or empty extra counts as a general add; any other text, such as a
                    // contact type passed by ContactActivities, selects the existing-number
                    // variant.
                    if (string.IsNullOrEmpty(extra))
                    {
                        return "Button:Add_New_Contact_General";
                    }
                    else
                    {
                        return "Button:Add_New_Contact_With_Exsiting_Number";
                    }

                case AnalyticsActionType.EditNewContact:
                    return "Button:Open_Android_Contact";

                case AnalyticsActionType.InviteThroughSms:
                    return "Button:Invite_Contact";

                case AnalyticsActionType.OpenMoreTab:
                    return "Button:Open_Subactions_Bar";

                case AnalyticsActionType.CloseMoreTab:
                    return "Button:Close_Subactions_Bar";

                case AnalyticsActionType.Sms:
                    return "Button:Send_SMS_Message";

                case AnalyticsActionType.Call:
                    return "Button:Call";

                case AnalyticsActionType.Email:
                    return "Button:Send_Email";

                case AnalyticsActionType.Whatsapp:
                    return "Button:Send_Whatsapp_Message";

                case AnalyticsActionType.Crunch:
                    return "Button:Start_Crunch_Follow_State";

                case AnalyticsActionType.CancelCrunch:
                    return "Button:Stop_Crunch_Follow_State";

                case AnalyticsActionType.ViewContactText:
                    return "Button:Read_Popup_Personal_State";

                case AnalyticsActionType.TextInsertSearch:
                    return "TextInsert:Search";

                case AnalyticsActionType.ChangeLanguage:
                    return "DropdownList:Change_Language";

                case AnalyticsActionType.InviteViaShare:
                    return "Button:Invite_Via_Share";

                case AnalyticsActionType.OpenSearch:
                    return "Button:Open_Search";

                case AnalyticsActionType.CleanSearch:
                    return "Button:Clean_Search";

                case AnalyticsActionType.CloseSearch:
                    return "Button:Close_Search";

                case AnalyticsActionType.InviteAll:
                    return "Button:Invite_All";

                case AnalyticsActionType.InviteYourContact:
                    return "Button:Invite_Your_Contatcs";

                case AnalyticsActionType.SendInvitations:
                    return "Button:Send_Invitations";

                case AnalyticsActionType.Catch_Open:
                    return "Button:Catch_Open";

                case AnalyticsActionType.Catch_Close:
                    return "Button:Catch_Close";

                case AnalyticsActionType.Catch_Send_Official:
                    return "Button:Catch_Send_Official";

                case AnalyticsActionType.Catch_Send_Friendly:
                    return "Button:Catch_Send_Friendly";

                case AnalyticsActionType.Catch_Send_Urgent:
                    return "Button:Catch_Send_Urgent";

                case AnalyticsActionType.Catch_Edit_Private_Message:
                    return "Button:Catch_Edit_Private_Message";

                case AnalyticsActionType.Catch_Save_Private_Message:
                    return "Button:Catch_Save_Private_Message";

                case AnalyticsActionType.Catch_Send_Private_Message:
                    return "Button:Catch_Send_Private_Message";


                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The screen name comes from the enum's own name, not from GetAnalyticsWindowName, e.g.
        /// Contacts gives Contacts_Page. This path has no exception handling, so it throws if
        /// Initialize has not set the tracker.
        /// </summary>
        public static void Track_Page(AnalyticsWindowType analyticsWindowType)
        {
            SetScreenNameAndSendAppView(analyticsWindowType + "_Page");
        }

        /// <summary>
        /// Works like Track_Page but with a _Tab suffix, e.g. Dialer gives Dialer_Tab.
        /// </summary>
        public static void Track_Tab(AnalyticsWindowType analyticsWindowType)
        {
            SetScreenNameAndSendAppView(analyticsWindowType + "_Tab");
        }
    }
}
