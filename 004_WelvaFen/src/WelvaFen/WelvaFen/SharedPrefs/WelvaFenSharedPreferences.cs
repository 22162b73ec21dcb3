namespace WelvaFen
{
    /// <summary>
    /// The app's named settings and counters, kept through SharedPrefsManager.
    /// </summary>
    public static class WelvaFenSharedPreferences
    {
        private const string NumberOfTimesOpenedTheApp = "NumberOfTimesOpenedTheApp";
        private const string NumberOfTimesInvitedSingleContactToApp = "NumberOfTimesInvitedSingleContactToApp";
        private const string NumberOfTimesOpenedWindowInviteAllContactsToApp = "NumberOfTimesOpenedWindowInviteAllContactsToApp";
        private const string NumberOfTimesCommunicatedContacts = "NumberOfTimesCommunicatedContacts";
        private const string NumberOfTimesCrunchCycleCompleted = "NumberOfTimesCrunchCycleCompleted";
        private const string NeedToResyncBusinessNumbers = "NeedToResyncBusinessNumbers";
        private const string IsDisplayNotificationWidget = "IsDisplayNotificationWidget";
        private const string SyncingCalendars = "SyncingCalendars";
        private const string CalendarShowEventsNotConfirmed = "CalendarShowEventsNotConfirmed";
        private const string CalendarShowEventsThatIAmFree = "CalendarShowEventsThatIAmFree";
        private const string CalendarTextToDisplay = "CalendarTextToDisplay";
        private const string CalendarAvailabilityToDisplay = "CalendarAvailabilityToDisplay";

        public static int GetNumberOfTimesOpenedTheApp() { return SharedPrefsManager.GetInt(NumberOfTimesOpenedTheApp); }
        public static void SetNumberOfTimesOpenedTheApp(int value) { SharedPrefsManager.SaveIntPrefs(NumberOfTimesOpenedTheApp, value); }

        public static int GetNumberOfTimesInvitedSingleContactToApp() { return SharedPrefsManager.GetInt(NumberOfTimesInvitedSingleContactToApp); }
        public static void SetNumberOfTimesInvitedSingleContactToApp(int value) { SharedPrefsManager.SaveIntPrefs(NumberOfTimesInvitedSingleContactToApp, value); }

        public static int GetNumberOfTimesOpenedWindowInviteAllContactsToApp() { return SharedPrefsManager.GetInt(NumberOfTimesOpenedWindowInviteAllContactsToApp); }
        public static void SetNumberOfTimesOpenedWindowInviteAllContactsToApp(int value) { SharedPrefsManager.SaveIntPrefs(NumberOfTimesOpenedWindowInviteAllContactsToApp, value); }

        public static int GetNumberOfTimesCommunicatedContacts() { return SharedPrefsManager.GetInt(NumberOfTimesCommunicatedContacts); }
        public static void SetNumberOfTimesCommunicatedContacts(int value) { SharedPrefsManager.SaveIntPrefs(NumberOfTimesCommunicatedContacts, value); }

        public static int GetNumberOfTimesCrunchCycleCompleted() { return SharedPrefsManager.GetInt(NumberOfTimesCrunchCycleCompleted); }
        public static void SetNumberOfTimesCrunchCycleCompleted(int value) { SharedPrefsManager.SaveIntPrefs(NumberOfTimesCrunchCycleCompleted, value); }

        public static bool GetNeedToResyncBusinessNumbers() { return SharedPrefsManager.GetBoolean(NeedToResyncBusinessNumbers, true); }
        public static void SetNeedToResyncBusinessNumbers(bool value) { SharedPrefsManager.SaveBooleanPrefs(NeedToResyncBusinessNumbers, value); }

        public static bool GetIsDisplayToastWhenContactUpdateReceivedEnabled() { return SharedPrefsManager.GetBoolean("IsDisplayToastWhenContactUpdateReceivedEnabled"); }

        public static bool GetIsDisplayNotificationWidget() { return SharedPrefsManager.GetBoolean(IsDisplayNotificationWidget); }

        /// <summary>The ids of the calendars whose events set the user's state, comma separated; empty when none.</summary>
        public static string GetSyncingCalendars() { return SharedPrefsManager.GetPrefs(SyncingCalendars); }
        public static void SetSyncingCalendars(string value) { SharedPrefsManager.SavePrefs(SyncingCalendars, value); }

        // the calendar's settings: 0 is the default choice of each
        public static int GetCalendarShowEventsNotConfirmed() { return SharedPrefsManager.GetInt(CalendarShowEventsNotConfirmed); }
        public static int GetCalendarShowEventsThatIAmFree() { return SharedPrefsManager.GetInt(CalendarShowEventsThatIAmFree); }
        public static int GetCalendarTextToDisplay() { return SharedPrefsManager.GetInt(CalendarTextToDisplay); }
        public static int GetCalendarAvailabilityToDisplay() { return SharedPrefsManager.GetInt(CalendarAvailabilityToDisplay); }
    }
}
