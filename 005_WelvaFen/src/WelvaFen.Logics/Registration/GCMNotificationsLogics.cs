using Android.Content;
using Android.Gms.Gcm;
using SharedCommuncationObjects;
using WelvaFen.Helpers;

namespace WelvaFen.Logics.Registration
{
    /// <summary>
    /// The phone's push (GCM) registration id: obtained from Google's component and handed to the server.
    /// </summary>
    public static class GCMNotificationsLogics
    {
        private const string TAG = "GCMNotificationsLogics";

        /// <summary>
        /// Obtains the registration id when there is none yet (or always, when forced) and sends it to the server
        /// until the server has it.
        /// </summary>
        public static void RefreshGcmCodeIfNeeded_Silently(Context context, bool force)
        {
            Logger.i(TAG, "RefreshGcmCodeIfNeeded_Silently Started");
            string gcmCode = SharedPrefsManager.GetPrefs(Prefs.KEY_USER_GCM_CODE);
            if (force || string.IsNullOrEmpty(gcmCode))
            {
                string newCode = GoogleCloudMessaging.GetInstance(context).Register(context.GetString(Resource.String.GCM_SENDER_ID));
                if (newCode != gcmCode)
                {
                    AppUtils.SaveUserGCMCode(newCode);
                    SharedPrefsManager.SaveBooleanPrefs(Prefs.KEY_USER_GCM_CODE_WAS_ALREADY_SENT_TO_SERVER, false);
                    gcmCode = newCode;
                }
            }
            if (!SharedPrefsManager.GetBoolean(Prefs.KEY_USER_GCM_CODE_WAS_ALREADY_SENT_TO_SERVER))
            {
                var response = Global.ServerAccessLayer.Account.UpdateGcmCode(context, gcmCode);
                SharedPrefsManager.SaveBooleanPrefs(Prefs.KEY_USER_GCM_CODE_WAS_ALREADY_SENT_TO_SERVER, response.Status == BaseResponse.ResponseStatus.OK);
            }
            Logger.i(TAG, "RefreshGcmCodeIfNeeded_Silently Finished");
        }
    }
}
