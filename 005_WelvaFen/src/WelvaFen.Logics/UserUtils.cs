using WelvaFen.DB;
using WelvaFen.Helpers;

namespace WelvaFen
{
    /// <summary>
    /// The user of this phone: its state (WelvaFen.DB.User, kept by UserManager) and its registration.
    /// </summary>
    public static class UserUtils
    {
        private const string TAG = "UserUtils";

        private const string IsRegisteredPref = "IsRegistered";
        private const string MyTimeZonePref = "MyTimeZone";

        /// <summary>
        /// Whether the app's data is up to date with the installed version (no package update waits for its logic);
        /// the main screen sets it when it starts.
        /// </summary>
        public static bool IsApplicatioWaitingForUpdateLogicToBeCompleted { get; set; } = true;

        public static User User
        {
            get { return UserManager.GetUser(); }
            set { UserManager.SaveUser(value); }
        }

        public static string GetPhoneNumber()
        {
            return User.PhoneNumber;
        }

        /// <summary>
        /// The time zone the server knows for the user, in hours from UTC; -100, the unknown time zone, when the
        /// user hides it and hidden ones are asked for.
        /// </summary>
        public static double GetMyTimeZone(bool hiddenAsUnknown)
        {
            if (hiddenAsUnknown && User.IsTimeZoneHidden)
            {
                return -100d;
            }
            return SharedPrefsManager.GetPrefsDouble(MyTimeZonePref, System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now).TotalHours);
        }

        public static void SaveMyTimeZone(double timeZone)
        {
            Logger.i(TAG, "SaveMyTimeZone: " + timeZone);
            SharedPrefsManager.SavePrefsDouble(MyTimeZonePref, timeZone);
        }

        public static bool IsRegistered()
        {
            return SharedPrefsManager.GetBoolean(IsRegisteredPref);
        }

        public static void SaveRegistered(bool isRegistered)
        {
            Logger.i(TAG, "SaveRegistered: " + isRegistered);
            SharedPrefsManager.SaveBooleanPrefs(IsRegisteredPref, isRegistered);
        }
    }
}
