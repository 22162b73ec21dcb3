using Android.Content;
using WelvaFen.Helpers;

namespace WelvaFen.DB
{
    public static class UserManager
    {
        private const string TAG = "UserManager";

        private const string UserPrefName = "User";

        private static User s_User;

        /// <summary>
        /// The user of this phone, as last saved; a new user with the default state the first time.
        /// </summary>
        public static User GetUser()
        {
            Logger.i(TAG, "GetUser Called");
            return s_User ?? (s_User = SharedPrefsManager.GetJsonObject<User>(UserPrefName) ?? new User(Android.App.Application.Context));
        }

        public static void SaveUser(User user)
        {
            Logger.i(TAG, "SaveUser Called");
            s_User = user;
            SharedPrefsManager.SaveJsonObject(UserPrefName, user);
        }

        public static string GetFirstWrittenString(Context context)
        {
            return context.GetString(Resource.String.first_written_state);
        }
    }
}
