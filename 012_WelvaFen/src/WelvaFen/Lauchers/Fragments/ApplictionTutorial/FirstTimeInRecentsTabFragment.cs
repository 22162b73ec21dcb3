/*
 * Runs a short tutorial overlay for the recents screen. It starts one frame animation and, 600 ms
 * later, reveals an explanation and the OK/again bar. The return button is hidden and only OK gets
 * a click handler. OK hands this fragment to the activity's HideFirstTimeDisplayFragment and then
 * asks the activity to show fragment 2.
 */
using System;

using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.UI;
using WelvaFen.Helpers;
using Android.Content;
using System.Threading.Tasks;
using WelvaFen.Logics.Calendar;

namespace WelvaFen.Fragments.ApplictionTutorial
{
    class FirstTimeInRecentsTabFragment : Fragment
    {
        private const String TAG = "FirstTimeInContactTabFragment";
        private View m_RootView;

        private LinearLayout m_TutorialRecentExplanation;

        LinearLayout m_TutorialOkAgainButton;

        private ImageView m_ivIconRecentAnimation;

        Button m_OkBtn;
        Button m_returnBtn;

        bool fragment_is_display = true;

        /// <summary>
        /// Set by either constructor. OnActivityCreated falls back to the hosting Activity if it is
        /// still null.
        /// </summary>
        MainActivity m_MainActivity;

        /// <summary>
        /// Parameterless constructor, used when Android recreates the fragment. It reads the
        /// activity from the global context.
        /// </summary>
        public FirstTimeInRecentsTabFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");

            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;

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

            // An empty handler makes the root clickable, so taps on the overlay do not reach the
            // views behind it.
            m_RootView.Click += (sender, e) => { };

            m_ivIconRecentAnimation = m_RootView.FindViewById<ImageView>(Resource.Id.ivAnimation);
            m_TutorialRecentExplanation = m_RootView.FindViewById<LinearLayout>(Resource.Id.tutorialRecentExplanation);
            m_TutorialOkAgainButton = m_RootView.FindViewById<LinearLayout>(Resource.Id.tutorial_ok_again_button);

            m_OkBtn = m_RootView.FindViewById<Button>(Resource.Id.ok_btn);
            m_OkBtn.Click += m_OkBtn_Click;

            m_returnBtn = m_RootView.FindViewById<Button>(Resource.Id.return_btn);
            // The return button is hidden in this tutorial, and no click handler is attached to it
            // here.
            m_returnBtn.Visibility = ViewStates.Gone;

            // Starts the sequence at inflation time. The method returns at its await, so the view
            // is handed back immediately while the reveal is still pending.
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
                m_MainActivity = (MainActivity)Activity;
            }

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Removes the overlay through the activity first, then switches the activity to fragment
        /// 2.
        /// </summary>
        private void m_OkBtn_Click(object sender, EventArgs e)
        {
            fragment_is_display = !fragment_is_display;

            m_MainActivity.HideFirstTimeDisplayFragment(this);

            m_MainActivity.SetCurrentFragment_Programmatically(2);
        }

        private void m_returnBtn_Click(object sender, EventArgs e)
        {
            LoadAnimations();
        }

        /// <summary>
        /// Shows and starts the frame animation at once, then after 600 ms reveals the explanation
        /// and the OK/again bar. The image's drawable must be an AnimationDrawable, or the cast
        /// throws.
        /// </summary>
        private async void LoadAnimations()
        {
            m_ivIconRecentAnimation.Visibility = Android.Views.ViewStates.Visible;
            ((AnimationDrawable)m_ivIconRecentAnimation.Drawable).Start();

            await Task.Delay(600);

            m_TutorialRecentExplanation.Visibility = ViewStates.Visible;
            m_TutorialOkAgainButton.Visibility = ViewStates.Visible;
        }
    }
}
