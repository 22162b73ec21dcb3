/*
 * Shows the first registration screen. It animates the start button into the centre while the
 * terms link fades in, and opens the terms document in a web-view fragment on request. On start it
 * checks the connection and Play Services, then requests a GCM code; a nested callback brings the
 * result to the UI thread and, on success, asks the activity to show the phone-number screen. The
 * activity reference comes from a global in the constructor, may be replaced by SetContext, and
 * falls back to the attached Activity in OnActivityCreated. Repeated long clicks on the whole
 * layout open a dialog that switches logging on or off.
 */
using System;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Views.Animations;
using Android.Text;
using Android.Text.Style;

using WelvaFen.Helpers;
using WelvaFen.Logics;

using WelvaFen.Logics.Registration;
using WelvaFen.Analytics;

namespace WelvaFen.UI.Registration
{
    public class RegistrationFragment_Screen1_Splash : Fragment
    {
        private const string TAG = "RegistrationFragment_Screen1_Splash";

        /// <summary>
        /// Used for toasts, UI-thread hops and screen changes, so it must be set before any click
        /// or delayed callback runs.
        /// </summary>
        private RegistrationActivity m_RegistrationActivity;

        private Button m_StartButton;

        private RelativeLayout wholeScreenRelativeLayout;

        private TextView acceptTermsAndPrivacyPolicy;

        private LinearLayout acceptTermsLayout;

        private View m_RootView;

        /// <summary>
        /// Counts long clicks for the logger dialog. It is never reset, so the dialog appears on
        /// the fourth long click and on every one after that.
        /// </summary>
        private int numOfLongClicksOnWholeScreen;

        public RegistrationFragment_Screen1_Splash()
        {
            Logger.i(TAG, "C'tor Started");

            // Taken from the global set in RegistrationActivity.OnCreate, so the fragment has an
            // activity even when it is built without SetContext.
            m_RegistrationActivity = (RegistrationActivity)GlobalLogics.s_RegistrationActivityContext;

            Logger.i(TAG, "C'tor Finished");
        }

        public void SetContext(RegistrationActivity registrationActivity)
        {
            Logger.i(TAG, "SetContext Started");

            m_RegistrationActivity = registrationActivity;

            Logger.i(TAG, "SetContext Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

            // Data base might still not be ready - initialize it here
            ApplicationLogics.CreateDBTables();

            // Inflated without attaching to the container; OnActivityCreated looks up every view
            // from this root.
            m_RootView = inflater.Inflate(Resource.Layout.registration_activity_screen1_splash, container, false);

            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");

            base.OnActivityCreated(savedInstanceState);

            // Covers a fragment for which neither the global nor SetContext gave an activity.
            if (m_RegistrationActivity == null)
            {
                m_RegistrationActivity = (RegistrationActivity)Activity;
            }

            Analytics_Registration.TrackScreenOpenScreen();

            acceptTermsLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.acceptTermsLayout);
            // Hidden until the button animation ends; ContinueShowStartButtonAndLink makes it
            // visible.
            acceptTermsLayout.Visibility = ViewStates.Gone;
            
            // Setting up a click event handler for the start button
            m_StartButton = m_RootView.FindViewById<Button>(Resource.Id.letsGoButton);
            m_StartButton.Click += new EventHandler(startButton_Click);
            
            wholeScreenRelativeLayout = m_RootView.FindViewById<RelativeLayout>(Resource.Id.wholeViewRelativeLayout);

            // Implementing this function for debug use
            wholeScreenRelativeLayout.LongClick += new EventHandler<View.LongClickEventArgs>(wholeScreenRelativeLayout_LongClick);

            acceptTermsAndPrivacyPolicy = m_RootView.FindViewById<TextView>(Resource.Id.acceptTermsAndPrivacyPolicy);

            // Setting up an underline
            TextView tv_mirelix = m_RootView.FindViewById<TextView>(Resource.Id.tv_link);
            SpannableString spanString2 = new SpannableString(tv_mirelix.Text);
            // The span covers the whole text, from index 0 to its length.
            spanString2.SetSpan(new UnderlineSpan(), 0, tv_mirelix.Text.Length, 0);
            tv_mirelix.SetText(spanString2, TextView.BufferType.Spannable);

            // Setting a click event on the clickable sentence
            tv_mirelix.Click += new EventHandler(acceptTermsAndPrivacyPolicy_Click);
           
            // Appears in the clickable line, after the Terms of use and privacy terms links
            acceptTermsAndPrivacyPolicy.Text = Resources.GetString(Resource.String.byClickingYouAgree);

            // Waits 100 ms on a pool thread, then returns to the UI thread, because
            // ShowStartButtonAndLink reads view sizes and starts animations.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                System.Threading.Thread.Sleep(100);

                m_RegistrationActivity.RunOnUiThread(() =>
                {
                    ShowStartButtonAndLink();
                });
            });

            Logger.i(TAG, "OnActivityCreated Finished");
        }

        #region Terms of use

        // Opening the Terms of use
        private void acceptTermsAndPrivacyPolicy_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "acceptTermsAndPrivacyPolicy_Click Started");

            // The terms address from a string resource is added to the end of a viewer address, so
            // the document opens embedded in the web view.
            string mirelixTermsOfUse = m_RegistrationActivity.GetString(Resource.String.hyperlinkToTermsAndConditions);
            string url = @"http://docs.google.com/gview?embedded=true&url=" + mirelixTermsOfUse;
            string title = Resources.GetString(Resource.String.termsOfUse);
            OpenWebView(url, title);

            Logger.i(TAG, "acceptTermsAndPrivacyPolicy_Click Finished");
        }

        private void OpenWebView(string url, string title)
        {
            Logger.i(TAG, "OpenWebView Started, for url = " + url);

            WebViewFragment webViewFragment = new WebViewFragment(m_RegistrationActivity, url, title);

            try
            {
                var ft = m_RegistrationActivity.FragmentManager.BeginTransaction();
                // Added on top of the activity's root content rather than replacing the
                // registration container, with a back-stack entry named after the fragment class.
                ft.Add(Android.Resource.Id.Content, webViewFragment).AddToBackStack(webViewFragment.Class.Name);
                ft.Commit();
            }
            catch (Exception exception)
            {
                Logger.e(TAG, "OpenWebView Failed", exception);
                Raygun.SendHandledException(exception);
            }
         
            Logger.i(TAG, "OpenWebView Finished");
        }

        #endregion

        /// <summary>
        /// Works out the centred position from the current sizes before animating. For example, a
        /// 1080×1920 layout and a 400×150 button give toX = 540 − 200 = 340 and toY = 960 − 75 =
        /// 885.
        /// </summary>
        private void ShowStartButtonAndLink()
        {
            Logger.i(TAG, "ShowStartButtonAndLink Started");

            // Getting the size of the window
            int buttonHeight = m_StartButton.Height;
            int relativeHeight = wholeScreenRelativeLayout.Height;
            int buttonWidth = m_StartButton.Width;
            int relativWidth = wholeScreenRelativeLayout.Width;

            // Where we want the button to finish, at the center of the window
            int toX = relativWidth / 2 - buttonWidth / 2;
            int toY = relativeHeight / 2 - buttonHeight / 2;

            // Creating a new animation
            Animation anim = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Animation.registration_activity_screen1_splash_animation);
            
            // Animating the button with the animation
            m_StartButton.StartAnimation(anim);
            
            Animation fadeInAnim = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Animation.fade_in);
            fadeInAnim.FillAfter = true;
            acceptTermsLayout.StartAnimation(fadeInAnim);

            // After 800 ms, the button is pinned at the computed margins and its animation is
            // cleared, so the layout position takes over from the animated one.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                System.Threading.Thread.Sleep(800);

                m_RegistrationActivity.RunOnUiThread(() =>
                {
                    ContinueShowStartButtonAndLink(toX, toY);
                });
            });

            Logger.i(TAG, "ShowStartButtonAndLink Finished");
        }

        private void ContinueShowStartButtonAndLink(int toX, int toY)
        {
            Logger.i(TAG, "ContinueShowStartButtonAndLink Started");

            // Setting the margins to anchor the button in its new place
            RelativeLayout.LayoutParams Rllp = (RelativeLayout.LayoutParams)m_StartButton.LayoutParameters;
            Rllp.LeftMargin = toX;
            Rllp.TopMargin = toY;
            m_StartButton.LayoutParameters = Rllp;

            // Clearing the animation
            m_StartButton.ClearAnimation();

            acceptTermsLayout.Visibility = ViewStates.Visible;

            Logger.i(TAG, "ContinueShowStartButtonAndLink Finished");
        }


        // Jump to the next screen after checking for internet connection
        private void startButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "startButton_Click Started");

            // Each check stops the flow when it fails. No connection shows a toast; when
            // CheckPlayServices returns false, nothing more happens here.
            bool isConnectedToInternet = DeviceUtils.IsConnectedToInternet(m_RegistrationActivity);
            
            if (isConnectedToInternet == false)
            {
                Toast.MakeText(m_RegistrationActivity, Resources.GetString(Resource.String.noInternetTryLater), ToastLength.Short).Show();
                Logger.i(TAG, "startButton_Click Finished - no internet connection");
                return;
            }

            // Acquire the GCM code from Google and continue to the next screen when done
            bool servicesUpdated = GCMNotificationsLogics.CheckPlayServices(m_RegistrationActivity);
            if (servicesUpdated == true)
            {
                // The result comes back later through the nested callback class below.
                GCMNotificationsLogics.AcquireGCMCodeFromGoogleComponent(m_RegistrationActivity, new AcquireGCMCodeFromGoogleComponent_OperationCallbackImplementation(this));
            }

            Logger.i(TAG, "startButton_Click Finished");
        }

        /// <summary>
        /// Adapter that forwards the GCM code result to this fragment.
        /// </summary>
        private class AcquireGCMCodeFromGoogleComponent_OperationCallbackImplementation : GCMNotificationsLogics.IOperationResultCallback
        {
            private RegistrationFragment_Screen1_Splash m_ThisFragment;

            public AcquireGCMCodeFromGoogleComponent_OperationCallbackImplementation(RegistrationFragment_Screen1_Splash thisFragment)
            {
                m_ThisFragment = thisFragment;
            }

            public void OperationFinished(bool succeeded)
            {
                m_ThisFragment.AcquireGCMCodeFromGoogleComponent_OperationFinished(succeeded);
            }
        }
        
        /// <summary>
        /// Moves onto the UI thread because the callback may run on another thread. Success moves
        /// the activity to the phone-number screen; failure only shows a generic error toast.
        /// </summary>
        public void AcquireGCMCodeFromGoogleComponent_OperationFinished(bool succeeded)
        {
            m_RegistrationActivity.RunOnUiThread(() =>
            {
                Logger.i(TAG, "AcquireGCMCodeFromGoogleComponent_OperationFinished Started");

                if (succeeded)
                {
                    // Go to next screen to insert contact number
                    m_RegistrationActivity.ShowFragment_InsertPhoneNumber();
                }
                else
                {
                    Toast.MakeText(m_RegistrationActivity, m_RegistrationActivity.Resources.GetString(Resource.String.something_went_wrong), ToastLength.Short).Show();
                }

                Logger.i(TAG, "AcquireGCMCodeFromGoogleComponent_OperationFinished Finished");
            });
        }

        // Enabling or disabling the logger after repeated long clicks - for debug use
        private void wholeScreenRelativeLayout_LongClick(object sender, EventArgs e)
        {
            Logger.i(TAG, "wholeScreenRelativeLayout_LongClick Started");

            ++numOfLongClicksOnWholeScreen;

            // The dialog's first button sets both the stored preference and ELogger to the
            // opposite of the current state; "Not Now" does nothing.
            if (numOfLongClicksOnWholeScreen > 3)
            {
                bool isCurrentLogEnable = WelvaFenSharedPreferences.GetIsLogEnabled();

                AlertDialog alert = new AlertDialog.Builder(m_RegistrationActivity).Create();

                if (isCurrentLogEnable)
                {
                    alert.SetTitle("Logger Is Enabled");
                    alert.SetButton("Disable", (s, ev) => 
                    {
                        WelvaFenSharedPreferences.SetIsLogEnabled(false);
                        ELogger.SetEnable(false);
                    });                    
                }
                else
                {
                    alert.SetTitle("Logger Is Disabled");
                    alert.SetButton("Enable", (s, ev) =>
                    {
                        WelvaFenSharedPreferences.SetIsLogEnabled(true);
                        ELogger.SetEnable(true);
                    });
                }
                
                alert.SetButton2("Not Now", (s, ev) => { });
                alert.Show();
            }

            Logger.i(TAG, "wholeScreenRelativeLayout_LongClick Finished");
        }
    }
}
