// Stand-in for the Android host (Mono.Android): the app's components.
using Android.Content;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        /// <summary>The running application's context (set when the device creates the application).</summary>
        public static Context Context { get; set; } = new Application();

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : ContextWrapper
    {
        /// <summary>The activity's views (its content view), found by id.</summary>
        public virtual T FindViewById<T>(int id) where T : Android.Views.View
        {
            return null;
        }

        public void RunOnUiThread(System.Action action)
        {
            Android.Runtime.Host.PostToMainThread(action);
        }
    }
}
