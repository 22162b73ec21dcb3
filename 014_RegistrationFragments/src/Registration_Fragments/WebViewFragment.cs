/*
 * Shows a web page with a title bar and a back button inside the registration activity. The
 * constructor with arguments stores the activity, URL and title; OnCreateView wires up the views;
 * OnActivityCreated configures the WebView and loads the URL. Pressing back spins the back icon,
 * and when the spin ends AnimatorListener calls CloseThisFragment to remove the fragment. Pausing
 * pops the fragment's back-stack entry.
 */
using System;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Content;
using Android.Animation;
using Android.Views.Animations;
using WelvaFen.Logics;
using WelvaFen.Helpers;


namespace WelvaFen.UI.Registration
{
    public class WebViewFragment : Fragment
    {
        private const string TAG = "WebViewFragment";

        private RegistrationActivity m_registrationActivity;
        private ImageView m_BackImageView;
        private WebView webView;

        private string m_link;
        private string m_title;

        /// <summary>
        /// Android re-creates fragments through a public parameterless constructor. An instance
        /// built this way has no activity, link or title set.
        /// </summary>
        public WebViewFragment() { }

        public WebViewFragment(RegistrationActivity registrationActivity, string link, string title)
        {
            Logger.i(TAG, "C'tor 2 Started, for url = " + link);

            this.m_registrationActivity = registrationActivity;
            this.m_link = link;
            this.m_title = title;

            Logger.i(TAG, "C'tor 2 Finished");
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var ignored = inflater.Inflate(Resource.Layout.fragment_web_view, container, false);

            // set back btn
            this.m_BackImageView = ignored.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            // The back icon is optional in the layout, and the handler is attached only if the
            // icon is present.
            if (this.m_BackImageView != null)
                this.m_BackImageView.Click += back_Click;

            // set title
            TextView textView = ignored.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            textView.Text = this.m_title;
            textView.Visibility = ViewStates.Visible;

            // load the webpage
            webView = ignored.FindViewById<WebView>(Resource.Id.webView);

            LinearLayout howToUseWholePage = ignored.FindViewById<LinearLayout>(Resource.Id.rlWholePage);
            // Attaching a handler makes the page layout clickable, so taps on it are consumed here
            // rather than passing to views underneath.
            howToUseWholePage.Click += rlWholePage_Click;

            return ignored;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            WebSettings settings = webView.Settings;
            // JavaScript is turned on for the loaded page. The wide viewport and overview mode
            // make the page zoom out to fit the screen width.
            settings.JavaScriptEnabled = true;
            settings.UseWideViewPort = true;
            settings.LoadWithOverviewMode = true;
            webView.LoadUrl(this.m_link);
        }
        #region UI Functions

        public override void OnPause()
        {
            base.OnPause();
            // Pops back-stack entries down to and including the one named with this class's Java
            // name, so leaving the screen dismisses it. If no entry has that name, nothing is
            // popped.
            this.m_registrationActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);
        }

        private void rlWholePage_Click(object sender, EventArgs e)
        { }

        /// <summary>
        /// This function is the handler of pressing back button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void back_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "back_Click Started");
            ITimeInterpolator linearInterpolator = new LinearInterpolator();
            AnimatorSet animatorSet = new AnimatorSet();
            // The icon turns half a turn, from 180 to 360 degrees, over 180 ms, which is one
            // degree per millisecond at the linear rate.
            animatorSet.PlayTogether(new Animator[] { ObjectAnimator.OfFloat(this.m_BackImageView, "rotation", 180f, 360f) });
            animatorSet.SetDuration(180);
            animatorSet.SetInterpolator(linearInterpolator);
            // The fragment is closed only from the listener, after the spin has finished.
            animatorSet.AddListener(new AnimatorListener(this));
            animatorSet.Start();
            base.FragmentManager.GetBackStackEntryAt(0);
            Logger.i(TAG, "back_Click Finished");
        }
        protected void CloseThisFragment()
        {
            try
            {
                FragmentTransaction fragmentTransaction = this.m_registrationActivity.FragmentManager.BeginTransaction();
                fragmentTransaction.Remove(this);
                fragmentTransaction.Commit();
            }
            catch (System.Exception ex)
            {
                // A failure to remove the fragment is reported to Raygun instead of being thrown
                // to the click path.
                Raygun.SendHandledException(ex);
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so that the instance can be handed to the Java animation
        /// API as a listener.
        /// </summary>
        private class AnimatorListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
        {
            private WebViewFragment m_WebViewFragment;

            public AnimatorListener(WebViewFragment webViewFragment)
            {
                this.m_WebViewFragment = webViewFragment;   
            }
            #region IAnimatorListener Implementation

            public void OnAnimationStart(Animator animation)
            { }

            public void OnAnimationRepeat(Animator animation)
            { }

            public void OnAnimationEnd(Animator animation)
            {
                // Only a normal end closes the fragment. A cancelled spin leaves it open.
                this.m_WebViewFragment.CloseThisFragment();
            }

            public void OnAnimationCancel(Animator animation)
            { }

            #endregion
        }
        #endregion
    }
}
