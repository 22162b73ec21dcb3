/*
 * Shows a tutorial overlay for the profile screen and reveals its content in timed steps. The
 * activity reference comes from the constructor argument or the global context. If that reference
 * is still null, OnActivityCreated falls back to the hosting Activity. OnCreateView inflates the
 * layout, finds the views, wires the OK button, hides the return button and starts LoadAnimations.
 * After 600 ms that method shows and starts a frame animation, and after another 600 ms it shows
 * the explanation text and the second button layout. Pressing OK removes the fragment through the
 * activity's FragmentManager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.Logics.Settings;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using Android.Graphics.Drawables;

namespace WelvaFen.Fragments
{
    /// <summary>
    /// Fragment that overlays the profile screen with a timed, step-by-step tutorial and removes
    /// itself when OK is pressed.
    /// </summary>
    class ThirdTimeInApplicationTutorialMyProfile : Fragment
    {
        private const string TAG = "FirstTimeInContactTabFragment";
        private View m_RootView;
        private LinearLayout m_TutorialOkAgainButton;
        private ImageView m_ivIconRecentAnimation;
        private TextView m_tvTutorialProfileExplenation;

        private Button m_OkBtn;
        private Button m_returnBtn;
        private MainActivity m_MainActivity;
        private bool fragment_is_display = true;

        public ThirdTimeInApplicationTutorialMyProfile()
        {
            Logger.i(TAG, "C'tor 1 Started");
            // Parameterless constructor, which Android uses when it recreates a fragment; the
            // activity is taken from the global context and cast to MainActivity.
            m_MainActivity = (MainActivity)Global.s_GlobalContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        public ThirdTimeInApplicationTutorialMyProfile(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor 2 Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");
            base.OnCreateView(inflater, container, savedInstanceState);
            int fragmentLayoutResourceID = Resource.Layout.fragment_tutorial_my_profile;
            m_RootView = inflater.Inflate(fragmentLayoutResourceID, container, false);
            // An empty click handler makes the root view clickable, so taps on the overlay are
            // consumed rather than reaching views underneath it.
            m_RootView.Click += (object sender, EventArgs e) =>
            {
                return;
            };

            m_ivIconRecentAnimation = m_RootView.FindViewById<ImageView>(Resource.Id.ivAnimation);
            m_tvTutorialProfileExplenation = m_RootView.FindViewById<TextView>(Resource.Id.tvTutorialProfileExplenation);
            m_TutorialOkAgainButton = m_RootView.FindViewById<LinearLayout>(Resource.Id.tutorial_ok_again_button);

            m_OkBtn = m_RootView.FindViewById<Button>(Resource.Id.ok_btn);
            m_OkBtn.Click += m_OkBtn_Click;

            m_returnBtn = m_RootView.FindViewById<Button>(Resource.Id.return_btn);
            m_returnBtn.Visibility = ViewStates.Gone;

            // Called after all the views are found, because LoadAnimations uses those fields once
            // its first delay ends.
            LoadAnimations();

            Logger.i(TAG, "OnCreateView Finished");
            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");
            base.OnActivityCreated(savedInstanceState);
            if (m_MainActivity == null)
            {
                // Covers the case where the global context gave no activity; the hosting Activity
                // is used instead.
                m_MainActivity = (MainActivity)Activity;
            }
            Logger.i(TAG, "OnActivityCreated Finished");
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        private void m_OkBtn_Click(object sender, EventArgs e)
        {
            fragment_is_display = !fragment_is_display;
            // Removes this fragment in a transaction from the main activity's FragmentManager;
            // Commit schedules the removal rather than running it at once.
            var fragment_transaction = m_MainActivity.FragmentManager.BeginTransaction();
            fragment_transaction.Remove(this);
            fragment_transaction.Commit();
        }

        private void m_returnBtn_Click(object sender, EventArgs e)
        {
            // Runs the same timed reveal sequence again.
            LoadAnimations();
        }

        /// <summary>
        /// async void, so callers cannot await it; each continuation resumes after its delay and
        /// changes view visibility.
        /// </summary>
        private async void LoadAnimations()
        {
            await Task.Delay(600);
            m_ivIconRecentAnimation.Visibility = ViewStates.Visible;
            // The image's drawable must be an AnimationDrawable set in the layout, otherwise this
            // cast throws.
            var animation = (AnimationDrawable)m_ivIconRecentAnimation.Drawable;
            animation.Start();
            await Task.Delay(600);
            // Second step, about 1200 ms after the call: the explanation text and the second
            // button layout appear together.
            m_tvTutorialProfileExplenation.Visibility = ViewStates.Visible;
            m_TutorialOkAgainButton.Visibility = ViewStates.Visible;
        }
    }
}
