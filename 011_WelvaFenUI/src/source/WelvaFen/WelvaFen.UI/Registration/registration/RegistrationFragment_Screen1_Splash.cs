/*
 * Drives the first registration screen. OnCreateView prepares the database tables, records the
 * screen in analytics, inflates the layout with the terms area hidden, wires the start button and
 * underlined terms link, and then starts ShowStartButtonAndLink without awaiting it. That async
 * method waits for the first layout pass, runs a scale animation on the button and a fade-in on
 * the terms area, then pins the button to the centre of the screen with margins and makes the
 * terms area visible. Tapping the link opens the terms document in a web view fragment on top of
 * the screen. Tapping start moves the activity to the phone number screen.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Mindscape.Raygun4Net;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using WelvaFen.Registration;
using WelvaFen.Resource;

using SharedCommuncationObjects;

namespace WelvaFen.RegistrationFragments
{
    class RegistrationFragment_Screen1_Splash : BaseRegistrationFragment
    {
        //----------
        // Constants
        //----------
        private const string TAG = "RegistrationFragment_Screen1_Splash";

        //--------------------------------------
        // Classes Variables - one copy of each
        //--------------------------------------
        private RegistrationActivity m_RegistrationActivity;
        /// <summary>
        /// Kept only so that ClearInternalObjects can hand it to the base class Dispose.
        /// </summary>
        private LayoutInflater _inflater;

        //-------
        // Views
        //-------
        private Button startButton;
        private RelativeLayout wholeScreenRelativeLayout;
        private TextView acceptTermsAndPrivacyPolicy;
        /// <summary>
        /// Hidden when the view is created and shown only once the intro animation has finished.
        /// </summary>
        private LinearLayout acceptTermsLayout;

        //----------
        // Lifecycle
        //----------
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);
            _inflater = inflater;

            // Runs before anything on this screen reads or writes stored data, since it is the
            // first registration screen.
            DAL.CreateAllTables();
            // The cast assumes this fragment is always hosted by RegistrationActivity; any other
            // host throws InvalidCastException here.
            m_RegistrationActivity = (RegistrationActivity)base.Activity;
            Analytics_Registration.TrackScreenOpenScreen();

            View rootView = inflater.Inflate(Resource.Layout.registration_activity_screen1_splash, container, false);

            acceptTermsLayout = rootView.FindViewById<LinearLayout>(Resource.Id.acceptTermsLayout);
            // Gone rather than Invisible, so the terms area takes no space in the layout until
            // ShowStartButtonAndLink reveals it.
            acceptTermsLayout.Visibility = ViewStates.Gone;

            startButton = rootView.FindViewById<Button>(Resource.Id.startButton);
            startButton.Click += startButton_Click;

            wholeScreenRelativeLayout = rootView.FindViewById<RelativeLayout>(Resource.Id.wholeViewRelativeLayout);

            acceptTermsAndPrivacyPolicy = rootView.FindViewById<TextView>(Resource.Id.acceptTermsAndPrivacyPolicy);
            TextView tv_link = rootView.FindViewById<TextView>(Resource.Id.tv_link);

            // Underlines the whole link text by spanning from index 0 to its length, so the text
            // reads as a hyperlink.
            var spannable = new Android.Text.SpannableString(tv_link.Text);
            spannable.SetSpan(new Android.Text.Style.UnderlineSpan(), 0, tv_link.Text.Length, 0);

            tv_link.SetText(spannable, TextView.BufferType.Spannable);
            tv_link.Click += acceptTermsAndPrivacyPolicy_Click;

            acceptTermsAndPrivacyPolicy.Text = this.Resources.GetString(Resource.String.byClickingYouAgree);

            // Not awaited, so the view is returned at once and the animation continues on the UI
            // thread after the view is attached.
            ShowStartButtonAndLink();

            Logger.i(TAG, "OnCreateView Finished");
            return rootView;
        }

        private void acceptTermsAndPrivacyPolicy_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "acceptTermsAndPrivacyPolicy_Click Started");

            var rawTermsAndPrivacy = m_RegistrationActivity.GetString(Resource.String.hyperlinkToTermsAndConditions);
            // The terms address from resources is appended to the Google Docs viewer prefix, so
            // the document is shown embedded in the viewer rather than downloaded.
            var url = "http://docs.google.com/gview?embedded=true&url=" + rawTermsAndPrivacy;
            var title = this.Resources.GetString(Resource.String.termsOfUse);
            OpenWebView(url, title);

            Logger.i(TAG, "acceptTermsAndPrivacyPolicy_Click Finished");
        }

        private void OpenWebView(string url, string title)
        {
            Logger.i(TAG, "OpenWebView Started, for url = " + url);
            // The fragment is built with the activity, address and title that were passed in.
            var fragment = new WebViewFragment(m_RegistrationActivity, url, title);

            try
            {
                var ft = m_RegistrationActivity.FragmentManager.BeginTransaction();
                // Adds the fragment over the activity's root content view instead of replacing it,
                // and puts it on the back stack under its class name so Back closes it and returns
                // here.
                ft.Add(Android.Resource.Id.Content, fragment).AddToBackStack(fragment.Class.Name);
                ft.Commit();
            }
            catch (Exception exception)
            {
                Logger.e(TAG, "OpenWebView Failed", exception);
                // Failures are logged and sent to Raygun only when a client has been set up; the
                // splash screen stays usable either way.
                if (RaygunClient.Current != null) RaygunClient.Current.SendInBackground(exception, Global.Resources.DefaultRayGunArguments);
            }

            Logger.i(TAG, "OpenWebView Finished");
        }

        /// <summary>
        /// async void, so the caller cannot await it and an exception thrown after an await is not
        /// returned to OnCreateView.
        /// </summary>
        public async void ShowStartButtonAndLink()
        {
            // Gives the layout pass time to run; reading Height and Width before layout returns 0,
            // and the centring maths below would then be wrong.
            await Task.Delay(100);

            int buttonHeight = startButton.Height;
            int fullScreenHeight = wholeScreenRelativeLayout.Height;

            int buttonWidth = startButton.Width;
            int fullScreenWidth = wholeScreenRelativeLayout.Width;

            // Centres the button with integer division. Example: screen 1080x1920 and button
            // 400x120 give goalLeft = 540 - 200 = 340 and goalTop = 960 - 60 = 900.
            int goalLeft = fullScreenWidth / 2 - buttonWidth / 2;
            int goalTop = fullScreenHeight / 2 - buttonHeight / 2;

            Animation scaleAnim = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Animation.registration_activity_screen1_splash_animation);
            startButton.StartAnimation(scaleAnim);

            Animation fadeInAnim = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Animation.fade_in);
            // FillAfter keeps the faded-in state once the animation ends, until the view becomes
            // visible for real.
            fadeInAnim.FillAfter = true;
            acceptTermsLayout.StartAnimation(fadeInAnim);

            // Lets both animations play out before the button is moved to its final place.
            await Task.Delay(800);

            // Assumes the button's parent is a RelativeLayout; any other parent makes this cast
            // throw.
            var layoutParams = (RelativeLayout.LayoutParams)startButton.LayoutParameters;
            layoutParams.LeftMargin = goalLeft;
            layoutParams.TopMargin = goalTop;
            startButton.LayoutParameters = layoutParams;

            // Clears the scale animation only after the margins are set, so the button appears at
            // its final size and centred position.
            startButton.ClearAnimation();
            acceptTermsLayout.Visibility = ViewStates.Visible;
        }




        public override void ClearInternalObjects()
        {
            Logger.i(TAG, "ClearInternalObjects Started");

            // Passes the inflater saved in OnCreateView to the base class for disposal.
            base.Dispose(_inflater);

            Logger.i(TAG, "ClearInternalObjects Finished");
        }

        void startButton_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "startButton_Click Started");

            Analytics_Registration.GoFromRegistrationToApplication();
            // Analytics is recorded first, then the activity switches to the phone number screen.
            m_RegistrationActivity.ShowFragment_InsertPhoneNumber();

            Logger.i(TAG, "startButton_Click Finished");
        }
    }
}
