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
    }
}
