/*
 * Enumerations that name the kinds of analytics data the app reports: settings actions, user
 * actions, status-update actions, windows, and custom dimension slots.
 */
using System;
using Android.Content;
using Android.OS;
using WelvaFen.Helpers;
using Android.Telephony;
using Android.Provider;

namespace WelvaFen.Analytics
{
    /// <summary>
    /// NotAvailable is a member in its own right, not a flag, and takes the value 4 as the last of
    /// five implicit values.
    /// </summary>
    public enum AnalyticsSettingsActionType
    {
        Battery,
        Ringer,
        StateColor,
        TimeZone,
        NotAvailable
    }

    /// <summary>
    /// Values are assigned implicitly from 0 in declaration order, so inserting a member shifts the
    /// number of every later one. C# is case-sensitive, so CALL and Call, SMS and Sms, and so on
    /// are separate members.
    /// </summary>
    public enum AnalyticsActionType
    {
        AddNewContact,
        InviteThroughSms,
        Call,
        Whatsapp,
        Sms,
        Crunch,
        OpenMoreTab,
        CloseMoreTab,
        Email,
        CancelCrunch,
        ViewContactText,
        EditNewContact,
        TextInsertSearch,
        CleanSearch,
        CloseSearch,
        ChangeLanguage,
        InviteViaShare,
        OpenSearch,
        InviteAll,
        InviteYourContact,
        SendInvitations,
        Catch_Open,
        Catch_Close,
        Catch_Send_Official,
        Catch_Send_Friendly,
        Catch_Send_Urgent,
        Catch_Edit_Private_Message,
        Catch_Save_Private_Message,
        Catch_Send_Private_Message,

        // the actions the older callers name
        ADD,
        CALL,
        EMAIL,
        InviteClickFromBottom,
        SMS,
        UnCrunch,
        VIEW,
        WHATSAPP
    }

    public enum AnalyticsUpdateWelvaFenActionType
    {
        OpenPersonalUpdatePopup,
        Green,
        Orange,
        Red,
        TextUpdate,
        TextTyped,
        White
    }

    public enum AnalyticsWindowType
    {
        WelvaFen,
        Contacts,
        Recents,
        Dialer,
        Preferences,
        PrivacyList,
        MyProfile,
        ContactDetails,
        Help,
        WriteUs,
        Main_Setting,
        Privacy_Setting,
        Preferences_Setting,
        Main_Invitation,
        Contacts_Invitation,
        Blocked_List,
        Tutorial,
        TheCrunchGame,
        Calendar_Setting,
        Update,
        Popup,
        Share,
        RateUs,
        Explore
    }

    /// <summary>
    /// None is 0 and MSKey is fixed at 2, so no member has 1. The rest count up from there:
    /// WelvaFenFriends is 3, TabName 7, and ContactType 14.
    /// </summary>
    public enum AnalyticsCustomDimension
    {
        None,
        MSKey = 2,
        WelvaFenFriends,
        BusisnessName,
        BusinessIsOpenedNow,
        BusinessCommunicationActivity,
        TabName,
        PreviousTab,
        Extra,
        NumOfContacts,
        NumOfWelvaFenContacts,
        Code,
        PhoneNumber,
        ContactType
    }
}
