// Stand-in for Google Play services' Analytics (Android.Gms.Analytics): not the analytics service; the
// tracker logs what it is given to Android's log.
using System.Collections.Generic;
using System.Linq;

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics : Java.Lang.Object
    {
        public static GoogleAnalytics GetInstance(Android.Content.Context context)
        {
            return new GoogleAnalytics();
        }

        public Tracker NewTracker(string trackingId)
        {
            return new Tracker();
        }
    }

    public class Tracker : Java.Lang.Object
    {
        public void EnableAdvertisingIdCollection(bool enabled) { }

        public void SetScreenName(string screenName)
        {
            Android.Util.Log.Info("GoogleAnalytics", "screen " + screenName);
        }

        public void Send(IDictionary<string, string> hit)
        {
            Android.Util.Log.Info("GoogleAnalytics", string.Join(", ", hit.Select(p => p.Key + "=" + p.Value)));
        }
    }

    public static class HitBuilders
    {
        public class EventBuilder
        {
            readonly Dictionary<string, string> m_Hit = new Dictionary<string, string> { { "t", "event" } };

            public EventBuilder SetCategory(string category) { m_Hit["ec"] = category; return this; }
            public EventBuilder SetAction(string action) { m_Hit["ea"] = action; return this; }
            public EventBuilder SetLabel(string label) { m_Hit["el"] = label; return this; }
            public EventBuilder SetCustomDimension(int index, string value) { m_Hit["cd" + index] = value; return this; }
            public IDictionary<string, string> Build() { return m_Hit; }
        }

        public class AppViewBuilder
        {
            public IDictionary<string, string> Build() { return new Dictionary<string, string> { { "t", "screenview" } }; }
        }
    }
}
