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
    }
}
