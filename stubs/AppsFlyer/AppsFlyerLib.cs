// Stand-in for AppsFlyer (Com.Appsflyer, the install-tracking service): not the service; it logs the
// events it is given to Android's log.
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Com.Appsflyer
{
    public static class AppsFlyerLib
    {
        static string s_Key;

        public static void SetAppsFlyerKey(string key)
        {
            s_Key = key;
        }

        public static void SendTracking(Context context)
        {
            Android.Util.Log.Info("AppsFlyer", "tracking with key " + s_Key);
        }

        public static void TrackEvent(Context context, string eventName, IDictionary<string, Java.Lang.Object> eventValues)
        {
            Android.Util.Log.Info("AppsFlyer", eventName + " " + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
