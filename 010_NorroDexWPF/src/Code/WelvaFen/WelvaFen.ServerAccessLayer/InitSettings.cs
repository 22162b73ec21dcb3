using System.Collections.Generic;
using System.IO;
using Android.Content;
using WelvaFen.Helpers;

namespace WelvaFen
{
    /// <summary>
    /// The app's settings, read from the settings file that ships with it (Resources/raw/init_settings.json).
    /// </summary>
    public class InitSettings
    {
        private const string TAG = "InitSettings";

        private const string ServerAddressSetting = "ServerAddress";
        private const string ServerAddressToWhichTheAppMovedPref = "ServerAddressToWhichTheAppMoved";

        private static InitSettings s_Instance;

        private readonly Dictionary<string, string> m_Settings;

        private InitSettings(Context context)
        {
            using (var reader = new StreamReader(context.Resources.OpenRawResource(Resource.Raw.init_settings)))
            {
                m_Settings = JsonConverter.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
            }
        }

        public static InitSettings getInstance(Context context)
        {
            return s_Instance ?? (s_Instance = new InitSettings(context));
        }

        /// <summary>
        /// The server the app works with: the one the server moved it to, else the one of the settings file.
        /// </summary>
        public string GetServerAddress()
        {
            var movedTo = SharedPrefsManager.GetPrefs(ServerAddressToWhichTheAppMovedPref);
            return string.IsNullOrEmpty(movedTo) ? m_Settings[ServerAddressSetting] : movedTo;
        }

        public bool getBooleanValue(string settingName)
        {
            string value;
            return m_Settings.TryGetValue(settingName, out value) && bool.Parse(value);
        }

        public void SetServerAddressToWhichTheAppMoved(string serverAddress)
        {
            Logger.i(TAG, "SetServerAddressToWhichTheAppMoved: " + serverAddress);
            SharedPrefsManager.SavePrefs(ServerAddressToWhichTheAppMovedPref, serverAddress);
        }
    }
}
