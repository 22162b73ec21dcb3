/*
 * Runs a short tutorial overlay for the recents tab: it inflates its layout, starts a frame
 * animation on one icon and, 600 ms later, reveals an explanation block and the button row. The
 * return button is hidden, so OK is the only way out. OK removes this fragment and switches the
 * activity to the tab at index 2. The activity reference comes from a constructor or, failing
 * that, from OnActivityCreated.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelvaFen.Logics.Contacts;
using Android.Runtime;
using WelvaFen.UI;
using WelvaFen.Helpers;
using WelvaFen.Logics.Analytics;
using WelvaFen.Analytics;
using NineOldAndroids.Views;
using NineOldAndroids.Animation;
using Android.Graphics.Drawables;
using System.Threading.Tasks;

namespace WelvaFen.Fragments.ApplictionTutorial
{
    class FirstTimeInRecentsTabFragment : Android.App.Fragment
    {
        private const string TAG = "FirstTimeInContactTabFragment";
        private View m_RootView;
        private LinearLayout m_TutorialRecentExplanation;
        private LinearLayout m_TutorialOkAgainButton;
        private ImageView m_ivIconRecentAnimation;
        private Button m_OkBtn;
        private Button m_returnBtn;
        private bool fragment_is_display = true;

        private MainActivity m_MainActivity;

        /// <summary>
        /// Casts the global context to MainActivity; a context of another type throws
        /// InvalidCastException, and a null one leaves the field null until OnActivityCreated fills
        /// it.
        /// </summary>
        public FirstTimeInRecentsTabFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");

            m_MainActivity = (MainActivity)Global.s_GlobalContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        public FirstTimeInRecentsTabFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");

            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor 2 Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

            int resource = Resource.Layout.fragment_tutorial_recents_options;
            m_RootView = inflater.Inflate(resource, container, false);

            // An empty handler makes the root clickable, so taps on bare areas are consumed here
            // instead of reaching views beneath.
            m_RootView.Click += (sender, e) => { };

            m_ivIconRecentAnimation = m_RootView.FindViewById<ImageView>(Resource.Id.ivAnimation);

            m_TutorialRecentExplanation = m_RootView.FindViewById<LinearLayout>(Resource.Id.tutorialRecentExplanation);

            m_TutorialOkAgainButton = m_RootView.FindViewById<LinearLayout>(Resource.Id.tutorial_ok_again_button);

            m_OkBtn = m_RootView.FindViewById<Button>(Resource.Id.ok_btn);
            m_OkBtn.Click += m_OkBtn_Click;

            m_returnBtn = m_RootView.FindViewById<Button>(Resource.Id.return_btn);
            m_returnBtn.Visibility = ViewStates.Gone;

            // LoadAnimations is async void and returns at its first await, so the view is returned
            // before the explanation appears.
            LoadAnimations();

            Logger.i(TAG, "OnCreateView Finished");
            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");
            base.OnActivityCreated(savedInstanceState);

            // Covers the case where neither constructor produced an activity reference.
            if (m_MainActivity == null)
                m_MainActivity = (MainActivity)Activity;

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Removes this fragment in its own transaction, then asks the activity to show the
        /// fragment at index 2.
        /// </summary>
        private void m_OkBtn_Click(object sender, System.EventArgs e)
        {
            fragment_is_display = !fragment_is_display;
            FragmentTransaction transaction = m_MainActivity.FragmentManager.BeginTransaction();
            transaction.Remove(this);
            transaction.Commit();

            m_MainActivity.SetCurrentFragment(2);
        }

        private void m_returnBtn_Click(object sender, System.EventArgs e)
        {
            LoadAnimations();
        }

        /// <summary>
        /// Shows and starts the icon's frame animation, whose drawable must be an AnimationDrawable
        /// or the cast throws. After 600 ms it makes the explanation and the button row visible.
        /// </summary>
        private async void LoadAnimations()
        {
            m_ivIconRecentAnimation.Visibility = ViewStates.Visible;
            AnimationDrawable animationTrack = (AnimationDrawable)m_ivIconRecentAnimation.Drawable;
            animationTrack.Start();
            await Task.Delay(600);
            m_TutorialRecentExplanation.Visibility = ViewStates.Visible;
            m_TutorialOkAgainButton.Visibility = ViewStates.Visible;
        }
    }
}
