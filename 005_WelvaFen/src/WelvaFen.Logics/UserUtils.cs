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

        public static User User
        {
            get { return UserManager.GetUser(); }
            set { UserManager.SaveUser(value); }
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
