/*
 * Shows the contacts-syncing step of registration, with a progress label and a bottom
 * ViewSwitcher. OnCreateView inflates the layout, starts the label at "1 %" and wires the problem
 * button to the same waiting-for-SMS overlay used on the code-entry screen. ShowSyncingPart
 * advances the switcher. If it is called before the view exists, a flag defers the switch to
 * OnResume. UpdateSyncPercentage writes progress into the label. In this screen the overlay's
 * enter-now control moves to the manual code fragment.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics.Calendar;
using WelvaFen.Logics.MyProfile;

namespace WelvaFen.UI.Registration
{
    public class RegistrationFragment_Screen5_SyncingContacts : Fragment
    {
        private const string TAG = "RegistrationFragment_Screen5_SyncingContacts";

        private RelativeLayout m_AllRelativeLayout;
        private RelativeLayout inner_rlAll;

        private View m_SkipScreenVerifyView;

        private LayoutInflater m_LayoutInflater;
        private ViewGroup m_ContainerViewGroup;
        private int m_InfoScreenNumber;

        private TextView m_ExplanationTopTextView;

        private TextView m_SyncPercentageTextView;

        private Button m_SkipSynchronizeButton;

        private bool m_ContinueToWelcomeScreen;

        private RegistrationActivity m_RegistrationActivity;

        private ViewSwitcher m_BottomPartViewSwitcher;

        /// <summary>
        /// Null until OnCreateView inflates the layout.
        /// </summary>
        private View m_RootView = null;

        /// <summary>
        /// Set by ShowSyncingPart when the switcher does not exist yet, and consumed and cleared by
        /// OnResume.
        /// </summary>
        private bool m_ShowSyncingPartWhenCreateViewIsCalled = false;
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            Logger.i(TAG, "OnCreateView Started");

            m_RegistrationActivity = (RegistrationActivity)Activity;

            m_LayoutInflater = inflater;
            m_ContainerViewGroup = container;

            m_RootView = inflater.Inflate(Resource.Layout.registration_activity_screen5_syncing_contacts, container, false);

            m_InfoScreenNumber = 0;

            //track screen view
            Analytics_Registration.TrackScreenContactsSynchronization();

            m_BottomPartViewSwitcher = m_RootView.FindViewById<ViewSwitcher>(Resource.Id.rlBottomPart);

            m_AllRelativeLayout = m_RootView.FindViewById<RelativeLayout>(Resource.Id.rlAll);
            inner_rlAll = m_RootView.FindViewById<RelativeLayout>(Resource.Id.inner_rlAll);

            m_ExplanationTopTextView = m_RootView.FindViewById<TextView>(Resource.Id.explanationTop);

            m_SyncPercentageTextView = m_RootView.FindViewById<TextView>(Resource.Id.syncPercentage);
            // The starting text has a space before the percent sign. Later updates from
            // UpdateSyncPercentage are written without one, for example "42%".
            m_SyncPercentageTextView.Text = "1" + " %";
           
            // The local is named btnBack, but it holds the btnProblem button and opens the
            // overlay.
            var btnBack = m_RootView.FindViewById<Button>(Resource.Id.btnProblem);
            btnBack.Click += skipVerifyButton_Click;

            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }

        public override void OnResume()
        {
            Logger.i(TAG, "OnResume Started");

            base.OnResume();

            // Performs a switch requested before the view existed. The flag is cleared so later
            // resumes do not advance the switcher again.
            if (m_ShowSyncingPartWhenCreateViewIsCalled)
            {
                m_BottomPartViewSwitcher.ShowNext();
                m_ShowSyncingPartWhenCreateViewIsCalled = false;
            }

            Logger.i(TAG, "OnResume Finished");
        }

        /// <summary>
        /// ShowNext moves to the switcher's next child and wraps around after the last one, so two
        /// calls on a two-child switcher return to the first child.
        /// </summary>
        public void ShowSyncingPart()
        {
            Logger.i(TAG, "ShowSyncingPart Started");

            // The switcher stays null until OnCreateView has run. In that case the request is
            // stored in the flag rather than dropped.
            if (m_BottomPartViewSwitcher != null)
            {
                m_BottomPartViewSwitcher.ShowNext();
            }
            else
            {
                //Fragment is not ready for operation, perform this action when OnCreateView is called
                m_ShowSyncingPartWhenCreateViewIsCalled = true;
            }

            Logger.i(TAG, "ShowSyncingPart Finished");
        }

        //Skip to insert phone number screen
        private void skipVerifyButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "skipVerifyButton_Click Started");

            // Builds the same overlay as on the code-entry screen, but without hiding a keyboard,
            // since this screen has no text boxes.
            m_SkipScreenVerifyView = m_LayoutInflater.Inflate(Resource.Layout.registration_activity_screen3_waiting_for_sms, m_ContainerViewGroup, false);

            m_AllRelativeLayout.AddView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = global::Android.Views.ViewStates.Gone;

            m_SkipScreenVerifyView.FindViewById<Button>(Resource.Id.btnBack).Click += backFromVerifyButton_Click;

            m_SkipScreenVerifyView.FindViewById<Button>(Resource.Id.btnEdit).Click += editPhoneNumberButton_Click;

            m_SkipScreenVerifyView.FindViewById<TextView>(Resource.Id.phoneNumDisplay).Text = UserUtils.GetPhoneNumber();

            //sets the text to underline
            TextView enterNowTextView = m_SkipScreenVerifyView.FindViewById<TextView>(Resource.Id.enterCodeNowText);
            enterNowTextView.SetTypeface(null, global::Android.Graphics.TypefaceStyle.Bold);
            SpannableString content = new SpannableString(enterNowTextView.Text);
            content.SetSpan(new UnderlineSpan(), 0, enterNowTextView.Text.Length, 0);
            enterNowTextView.SetText(content, TextView.BufferType.Spannable);
            enterNowTextView.Click += enterCodeNow_Click;

            m_SkipScreenVerifyView.FindViewById<LinearLayout>(Resource.Id.enterCodeNowLayout).Click += enterCodeNow_Click;

            Logger.i(TAG, "skipVerifyButton_Click Finished");;
        }

        private void enterCodeNow_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "enterCodeNow_Click Started");

            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = global::Android.Views.ViewStates.Visible;

			// Unlike the back button, this leaves the syncing screen and asks the activity for the
			// manual code-entry fragment.
			m_RegistrationActivity.ShowFragment_ManuallyInsertCode();

            Logger.i(TAG, "enterCodeNow_Click Finished");
        }

        private void editPhoneNumberButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "editPhoneNumberButton_Click Started");

            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = global::Android.Views.ViewStates.Visible;

            // Asks the activity to switch to the phone-number fragment once the overlay has been
            // removed.
            m_RegistrationActivity.ShowFragment_InsertPhoneNumber();

            Logger.i(TAG, "editPhoneNumberButton_Click Finished");
        }

        private void backFromVerifyButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "backFromVerifyButton_Click Started");

            m_AllRelativeLayout.RemoveView(m_SkipScreenVerifyView);
            inner_rlAll.Visibility = global::Android.Views.ViewStates.Visible;

            Logger.i(TAG, "backFromVerifyButton_Click Finished");
        }

        /// <summary>
        /// Accepts any int without range checks. For example, 42 becomes "42%" and 150 becomes
        /// "150%". Calls made before OnCreateView are dropped rather than deferred, unlike
        /// ShowSyncingPart.
        /// </summary>
        public void UpdateSyncPercentage(int percentage)
        {
            Logger.i(TAG, "UpdateSyncPercentage Started, Percentage = "+ percentage);

            if (m_SyncPercentageTextView != null)
            {
                m_SyncPercentageTextView.Text = percentage.ToString() + "%";
            }

            Logger.i(TAG, "UpdateSyncPercentage Finished");
        }
    }
}
