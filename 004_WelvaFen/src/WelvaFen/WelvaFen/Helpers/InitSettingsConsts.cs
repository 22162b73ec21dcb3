namespace WelvaFen.Helpers
{
    /// <summary>
    /// The names of the app's settings in its settings file (InitSettings).
    /// </summary>
    public static class InitSettingsConsts
    {
        public const string VOIP_DETECTION_OPTIMIZED_SERVICE = "VoipDetectionOptimizedService";
        public const string VOIP_DETECTION_SIMPLE_SERVICE = "VoipDetectionSimpleService";
        public const string SETTINGS_CRUNCH_SMS_ALLOWED = "CrunchSmsAllowed";
    }
}
