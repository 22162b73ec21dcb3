/*
 * Shows a my-profile tutorial overlay whose content appears in timed stages: about 600 ms after
 * the view is created, the animation icon appears and its frame animation starts, and 600 ms later
 * the explanation text and the OK container appear. The OK button removes the fragment through the
 * activity's fragment manager, and the return button is hidden. The activity reference comes from
 * a global context, a constructor argument, or, if it is still null in OnActivityCreated, the
 * hosting activity.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using DataObjects.DataBaseObjects;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.ShareLogics;
using WelvaFen.UI;


namespace WelvaFen.Fragments
{
    internal class ThirdTimeInApplicationTutorialMyProfile : Android.App.Fragment
    {
        #region Class Members

        private const string TAG = "FirstTimeInContactTabFragment";

        View m_RootView;
        LinearLayout m_TutorialOkAgainButton;

        ImageView m_ivIconRecentAnimation;
        TextView m_tvTutorialProfileExplenation;
        Button m_OkBtn, m_returnBtn;
        private MainActivity m_MainActivity;
        
        private bool fragment_is_display = true;
        #endregion

        #region Class Initialization

        /// <summary>
        /// Takes the activity from the global main-activity context instead of an argument.
        /// </summary>
        public ThirdTimeInApplicationTutorialMyProfile()
        {
            Logger.i(TAG, "C'tor 1 Started");

            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;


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

            int layout = Resource.Layout.fragment_tutorial_my_profile;
            m_RootView = inflater.Inflate(layout, container, false);

            // Attaching a Click handler makes the root clickable, so taps stop here instead of
            // reaching the views under the overlay.
            m_RootView.Click += (sender, e) => { };                     // Not letting click be passed
            m_ivIconRecentAnimation = m_RootView.FindViewById<ImageView>(Resource.Id.ivAnimation);
            m_tvTutorialProfileExplenation = m_RootView.FindViewById<TextView>(Resource.Id.tvTutorialProfileExplenation);
            m_TutorialOkAgainButton = m_RootView.FindViewById<LinearLayout>(Resource.Id.tutorial_ok_again_button);
            m_OkBtn = m_RootView.FindViewById<Button>(Resource.Id.ok_btn);
            m_OkBtn.Click += m_OkBtn_Click;
            m_returnBtn = m_RootView.FindViewById<Button>(Resource.Id.return_btn);        
            // The return button is hidden for this tutorial step.
            m_returnBtn.Visibility = ViewStates.Gone;

            // Not awaited, so OnCreateView returns before the delayed steps run.
            LoadAnimations();

            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }


        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");

            base.OnActivityCreated(savedInstanceState);

            // Sets the activity only if the constructors left it null.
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
        /// Removes this overlay from the stored activity's fragment manager in a committed
        /// transaction.
        /// </summary>
        void m_OkBtn_Click(object sender, System.EventArgs e)
        {
            fragment_is_display = !fragment_is_display;

            FragmentTransaction fragmentTransaction = m_MainActivity.FragmentManager.BeginTransaction();
            fragmentTransaction.Remove(this);
            fragmentTransaction.Commit();
        }
        void m_returnBtn_Click(object sender, System.EventArgs e)
        {
            LoadAnimations();
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it, and exceptions go to the
        /// synchronization context; each await resumes on the UI thread when called from there,
        /// which the view updates need. The icon's drawable must be an AnimationDrawable or the
        /// cast throws. Timing example: the icon appears at about 600 ms, and the text and OK
        /// container at about 1200 ms after the call.
        /// </summary>
        async void LoadAnimations()
        {
            await Task.Delay(600);
            m_ivIconRecentAnimation.Visibility = ViewStates.Visible;
            var frameAnimation = (AnimationDrawable)m_ivIconRecentAnimation.Drawable;
            frameAnimation.Start();

            await Task.Delay(600);
            m_tvTutorialProfileExplenation.Visibility = ViewStates.Visible;
            m_TutorialOkAgainButton.Visibility = ViewStates.Visible;

        }
        #endregion
    }
}
