/*
 * Builds analytics trackers. GetTracker asks the GoogleAnalytics instance for the given context to
 * make a new Tracker, using the key from the string resource GOOGLE_ANALYTICS_KEY. It then turns
 * on advertising ID collection and returns the tracker; each call makes another tracker.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Analytics;
using Context = Android.Content.Context;

namespace WelvaFen.Analytics
{
    public static class GoogleAnalyticsHelper
    {
        private enum TrackerName
		{
			MainActivity,
			RegistrationActivity
        }

        private static readonly Dictionary<TrackerName, Tracker> TrackerRepository = new Dictionary<TrackerName, Tracker>();

        public static Tracker GetTracker(Context currentActivity)
        {
            var tracker = GoogleAnalytics.GetInstance(currentActivity).NewTracker(currentActivity.GetString(Resource.String.GOOGLE_ANALYTICS_KEY));
            tracker.EnableAdvertisingIdCollection(true);

            return tracker;
        }
    }
}
