/*
 * Shows contact syncing progress during registration and lets the user leave it to deal with SMS
 * verification. OnCreateView caches the activity, inflater and container and finds the bottom
 * ViewSwitcher, the percentage text and the problem button. The activity calls ShowSyncingPart and
 * UpdateSyncPercentage from outside. When the view does not exist yet, ShowSyncingPart sets a flag
 * that OnResume uses later. The problem button inflates the waiting-for-SMS layout over the main
 * content. Its back, edit-number and enter-code buttons remove that overlay, restore the content
 * and, apart from back, send the activity to the matching screen.
 */
using System;

using Android.Views;
using Android.Widget;
using Android.Text.Style;
using Android.Text;
using Android.Graphics;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using SharedCommuncationObjects;
using System.Threading.Tasks;

namespace WelvaFen.RegistrationFragments
{
    /// <summary>
    /// Runs the syncing-contacts step of registration and can show a verification overlay on top of
    /// it.
    /// </summary>
    class RegistrationFragment_Screen5_SyncingContacts : BaseRegistrationFragment
    {
        //----------
        // Constants
        //----------
        private const string TAG = "RegistrationFragment_Screen5_SyncingContacts";

        //-------
        // Views
        //-------
        private RelativeLayout m_AllRelativeLayout;
        private RelativeLayout inner_rlAll;
        
        /// <summary>
        /// Holds the overlay inflated by skipVerifyButton_Click, so the click handlers can remove
        /// that same view later.
        /// </summary>
        private View m_SkipScreenVerifyView;
        /// <summary>
        /// The inflater and container from OnCreateView are kept so the overlay can be inflated on
        /// demand after creation.
        /// </summary>
        private LayoutInflater m_LayoutInflater;
        private ViewGroup m_ContainerViewGroup;

        private int m_InfoScreenNumber;
        private TextView m_ExplanationTopTextView;
        private TextView m_SyncPercentageTextView;
        private Button m_SkipSynchronizeButton;
        private bool m_ContinueToWelcomeScreen;

        private ViewSwitcher m_BottomPartViewSwitcher;
        /// <summary>
        /// Set by ShowSyncingPart when it is called before OnCreateView has found the switcher, and
        /// read once in OnResume.
        /// </summary>
        private bool m_ShowSyncingPartWhenCreateViewIsCalled = false;

        private RegistrationActivity m_RegistrationActivity;
        //----------
        // Lifecycle
        //----------
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            Logger.i(TAG, "OnCreateView Started");

            m_RegistrationActivity = (RegistrationActivity)this.Activity;
            m_LayoutInflater = inflater;
            m_ContainerViewGroup = container;
            var view = inflater.Inflate(Resource.Layout.registration_activity_screen5_syncing_contacts, container, false);

            m_InfoScreenNumber = 0;
            Analytics_Registration.TrackScreenContactsSynchronization();
            
            m_BottomPartViewSwitcher = view.FindViewById<ViewSwitcher>(Resource.Id.rlBottomPart);

            m_AllRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.rlAll);
            inner_rlAll = view.FindViewById<RelativeLayout>(Resource.Id.inner_rlAll);

            m_ExplanationTopTextView = view.FindViewById<TextView>(Resource.Id.explanationTop);
            m_SyncPercentageTextView = view.FindViewById<TextView>(Resource.Id.syncPercentage);
            // Placeholder text until the first UpdateSyncPercentage call replaces it.
            m_SyncPercentageTextView.Text = "1 %";

            Button skipVerifyButton = view.FindViewById<Button>(Resource.Id.btnProblem);
            skipVerifyButton.Click += skipVerifyButton_Click;

            Logger.i(TAG, "OnCreateView Finished");
            return view;
        }

        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");
            base.OnResume();

            // Applies a ShowSyncingPart request that came in before the view existed. The flag is
            // then cleared, so a later resume does not flip the switcher again.
            if (m_ShowSyncingPartWhenCreateViewIsCalled)
            {
                m_BottomPartViewSwitcher.ShowNext();
                m_ShowSyncingPartWhenCreateViewIsCalled = false;
            }

            Logger.i(TAG, "OnResume Finished");
        }

        public override void ClearInternalObjects()
        {
            Logger.i(TAG, "ClearInternalObjects Started");

            Logger.i(TAG, "ClearInternalObjects Finished");
        }

        public void ShowSyncingPart()
        {
            Logger.i(TAG, "ShowSyncingPart Started");

            // A null switcher means OnCreateView has not run yet, so the switch is deferred to
            // OnResume rather than attempted now.
            if (m_BottomPartViewSwitcher != null)
            {
                // ShowNext moves the switcher to its other child. Each call flips it, so calling
                // this twice returns to the first part.
                m_BottomPartViewSwitcher.ShowNext();
            }
            else
            {
                m_ShowSyncingPartWhenCreateViewIsCalled = true;
            }

            Logger.i(TAG, "ShowSyncingPart Finished");
        }

        void skipVerifyButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "skipVerifyButton_Click Started");

            // Inflated with the container only for layout parameters (attach is false), then added
            // to the outer layout. The inner content is hidden so only the overlay shows.
            m_SkipScreenVerifyView = m_LayoutInflater.Inflate(Resource.Layout.registration_activity_screen3_waiting_for_sms, m_ContainerViewGroup, false);
            m_AllRelativeLayout.AddView(m_SkipScreenVerifyView);
            this.inner_rlAll.Visibility = Android.Views.ViewStates.Gone;

            Button backFromVerifyButton = m_SkipScreenVerifyView.FindViewById<Button>(Resource.Id.btnBack);
            // Each tap on the problem button inflates a fresh overlay with its own handlers, and
            // m_SkipScreenVerifyView then refers to the newest one.
            backFromVerifyButton.Click += new EventHandler(backFromVerifyButton_Click);

            Button editPhoneNumberButton = m_SkipScreenVerifyView.FindViewById<Button>(Resource.Id.btnEdit);
            editPhoneNumberButton.Click += new EventHandler(editPhoneNumberButton_Click);

            TextView phoneNumDisplay = m_SkipScreenVerifyView.FindViewById<TextView>(Resource.Id.phoneNumDisplay);
            phoneNumDisplay.Text = UserUtils.GetPhoneNumber();

            TextView enterCodeNow = m_SkipScreenVerifyView.FindViewById<TextView>(Resource.Id.enterCodeNowText);
            enterCodeNow.SetTypeface(null, TypefaceStyle.Bold);
            var spannable = new Android.Text.SpannableString(enterCodeNow.Text);
            spannable.SetSpan(new Android.Text.Style.UnderlineSpan(), 0, enterCodeNow.Text.Length, 0);
            enterCodeNow.SetText(spannable, TextView.BufferType.Spannable);
            // The underlined text and its enclosing layout both go to the same handler, so a tap
            // on either opens manual code entry.
            enterCodeNow.Click += enterCodeNow_Click;

            LinearLayout enterCodeNowLayout = m_SkipScreenVerifyView.FindViewById<LinearLayout>(Resource.Id.enterCodeNowLayout);
            enterCodeNowLayout.Click += enterCodeNow_Click;

            Logger.i(TAG, "skipVerifyButton_Click Finished");
        }

        void enterCodeNow_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "enterCodeNow_Click Started");

            // Each exit from the overlay removes it and restores the inner content before any
            // navigation. That leaves the screen intact if the user comes back to this fragment.
            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            this.inner_rlAll.Visibility = Android.Views.ViewStates.Visible;
            m_RegistrationActivity.ShowFragment_ManuallyInsertCode();

            Logger.i(TAG, "enterCodeNow_Click Finished");
        }

        void editPhoneNumberButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "editPhoneNumberButton_Click Started");

            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            this.inner_rlAll.Visibility = Android.Views.ViewStates.Visible;
            m_RegistrationActivity.ShowFragment_InsertPhoneNumber();

            Logger.i(TAG, "editPhoneNumberButton_Click Finished");
        }

        void backFromVerifyButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "backFromVerifyButton_Click Started");

            // Back only closes the overlay and stays on the syncing screen.
            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            this.inner_rlAll.Visibility = Android.Views.ViewStates.Visible;

            Logger.i(TAG, "backFromVerifyButton_Click Finished");
        }

        async void firstCrunchButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "firstCrunchButton_Click Started");

            SoundPlayer.Instance.PlayAndVibrate(Sounds.Swoosh, ManualAvailabilityStateEnum.Available);

            ((Button)sender).SetBackgroundResource(Resource.Drawable.opening_screen_operation_crunched_normal);
            global::Android.Widget.Toast.MakeText(this.Activity, this.Resources.GetString(Resource.String.opFirstCrunch), ToastLength.Short).Show();
            await Task.Delay(2000);
            ((Button)sender).Visibility = ViewStates.Gone;

            m_ContinueToWelcomeScreen = true;
            m_RegistrationActivity.ShowFragment_WelcomeScreen();

            Logger.i(TAG, "firstCrunchButton_Click Finished");
        }

        /// <summary>
        /// Safe to call before the view exists, because the null check drops the update. Example:
        /// 42 is shown as "42%".
        /// </summary>
        public void UpdateSyncPercentage(int percentage)
        {
            Logger.i(TAG, "UpdateSyncPercentage Started, Percentage = " + percentage);

            if (m_SyncPercentageTextView != null)
            {
                m_SyncPercentageTextView.Text = percentage.ToString() + "%";
            }

            Logger.i(TAG, "UpdateSyncPercentage Finished");
        }
    }
}
