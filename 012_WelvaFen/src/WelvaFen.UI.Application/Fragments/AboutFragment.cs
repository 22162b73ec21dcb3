/*
 * Shows a static About screen. OnCreateView inflates the about layout. The fragment keeps a
 * reference to the hosting MainActivity, which comes from the constructor, from the global
 * activity context, or, as a last resort, from the activity the fragment is attached to once that
 * activity is created.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.InputMethodServices;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Resource;
using WelvaFen.UI;

namespace WelvaFen.Fragments
{
    class AboutFragment : Fragment
    {

        #region Members

        private const string TAG = "AboutFragment";

        private View m_RootView;
        private MainActivity m_MainActivity;

        private bool m_IsWindowReady;
        #endregion

        #region C'tors

        /// <summary>
        /// This parameterless constructor is the form the framework calls when it recreates a
        /// fragment by itself. It takes the activity from the global static context, and if that
        /// gives null, OnActivityCreated fills the field in later.
        /// </summary>
        public AboutFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }
        public AboutFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = (MainActivity)mainActivity;
            Logger.i(TAG, "C'tor 2 Finished");
        }
        #endregion

        #region Fragment LifeCycle

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

            int res = Resource.Layout.fragment_about;
            // attachToRoot is false because the fragment machinery adds the returned view to
            // container itself, so attaching it here as well would add it twice.
            m_RootView = inflater.Inflate(res, container, false);
            // Attaching any click handler, even an empty one, makes the root clickable, so taps on
            // the background are consumed here instead of reaching views behind the fragment.
            m_RootView.Click += (sender, e) =>
            {
                //Click black background
            };

            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");
            base.OnActivityCreated(savedInstanceState);

            // This fallback covers the case where neither constructor supplied an activity. The
            // fragment is attached by this callback, so this.Activity can be read here.
            if (m_MainActivity == null)
            {
                m_MainActivity = ((MainActivity)this.Activity);
            }

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        #endregion
    }
}
