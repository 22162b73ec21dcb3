/*
 * Shows the About screen as a fragment: it inflates the about layout and keeps a reference to the
 * main activity. That reference comes from the constructor argument or from
 * Global.s_GlobalContext, and if it is still null it is taken from the hosting Activity once that
 * activity is created.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Provider;
using Android.Graphics.Drawables;
using WelvaFen.Helpers;
using WelvaFen.Analytics;
namespace WelvaFen.Fragments
{
    class AboutFragment : Fragment
    {
        const string TAG = "AboutFragment";
        View m_RootView;
        MainActivity m_MainActivity;
        bool m_IsWindowReady = false;


        public AboutFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");
            // The cast throws InvalidCastException if the global context is some other non-null
            // type; a null global context leaves m_MainActivity null until OnActivityCreated fills
            // it.
            m_MainActivity = (MainActivity)Global.s_GlobalContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        public AboutFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor 2 Finished");
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");
            base.OnCreateView(inflater, container, savedInstanceState);
            int layoutId = Resource.Layout.fragment_about;
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            m_RootView = inflater.Inflate(layoutId, container, false);

            // Subscribing to Click makes the root view clickable, so taps on empty parts of the
            // screen are consumed here and do not reach views underneath.
            m_RootView.Click += (sender, e) =>
            {

            };//Eat the click event

            Logger.i(TAG, "OnCreateView Finished");
            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");
            base.OnActivityCreated(savedInstanceState);
            // This only runs when the constructor could not supply an activity. By this point
            // Activity is the host that the fragment is attached to.
            if (m_MainActivity == null)
            {
                m_MainActivity = ((MainActivity)Activity);
            }

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        public override void OnResume()
        {
            base.OnResume();
        }
    }
}
