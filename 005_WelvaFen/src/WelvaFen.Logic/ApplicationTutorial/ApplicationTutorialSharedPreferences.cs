namespace WelvaFen.Logics.ApplicationTutorial
{
    /// <summary>
    /// Which steps of the application's tutorial the user has already seen, kept through SharedPrefsManager.
    /// </summary>
    public static class ApplicationTutorialSharedPreferences
    {
        private const string IsFirstTimeInApplication = "IsFirstTimeInApplication";
        private const string IsFirstTimeInContactTab = "IsFirstTimeInContactTab";
        private const string IsFirstTimeInRecentTab = "IsFirstTimeInRecentTab";
        private const string IsThirdTimeInApplication = "IsThirdTimeInApplication";
        private const string IsFirstCrunchClick = "IsFirstCrunchClick";

        public static bool GetIsFirstTimeInApplication() { return SharedPrefsManager.GetBoolean(IsFirstTimeInApplication, true); }
        public static void SetIsFirstTimeInApplication(bool value) { SharedPrefsManager.SaveBooleanPrefs(IsFirstTimeInApplication, value); }

        public static bool GetIsFirstTimeInContactTab() { return SharedPrefsManager.GetBoolean(IsFirstTimeInContactTab, true); }
        public static void SetIsFirstTimeInContactTab(bool value) { SharedPrefsManager.SaveBooleanPrefs(IsFirstTimeInContactTab, value); }

        public static bool GetIsFirstTimeInRecentTab() { return SharedPrefsManager.GetBoolean(IsFirstTimeInRecentTab, true); }
        public static void SetIsFirstTimeInRecentTab(bool value) { SharedPrefsManager.SaveBooleanPrefs(IsFirstTimeInRecentTab, value); }

        public static bool GetIsThirdTimeInApplication() { return SharedPrefsManager.GetBoolean(IsThirdTimeInApplication); }
        public static void SetIsThirdTimeInApplication(bool value) { SharedPrefsManager.SaveBooleanPrefs(IsThirdTimeInApplication, value); }

        public static bool GetIsFirstCrunchClick() { return SharedPrefsManager.GetBoolean(IsFirstCrunchClick, true); }
        public static void SetIsFirstCrunchClick(bool value) { SharedPrefsManager.SaveBooleanPrefs(IsFirstCrunchClick, value); }

        public static int GetTipShown(string tip) { return SharedPrefsManager.GetInt("TipShown_" + tip); }
        public static void SetTipShown(string tip, bool isShown) { SharedPrefsManager.SaveIntPrefs("TipShown_" + tip, isShown ? 1 : 0); }

        public static int GetNumberOfWelvaFenTipsShown() { return SharedPrefsManager.GetInt("NumberOfWelvaFenTipsShown"); }
        public static void SetNumberOfWelvaFenTipsShown(int value) { SharedPrefsManager.SaveIntPrefs("NumberOfWelvaFenTipsShown", value); }

        public static int GetNumberOfTimesOpenedTheApp() { return WelvaFenSharedPreferences.GetNumberOfTimesOpenedTheApp(); }
        public static void SetNumberOfTimesOpenedTheApp(int value) { WelvaFenSharedPreferences.SetNumberOfTimesOpenedTheApp(value); }
    }
}
