/*
 * Shows the invite screen: a themed title bar, buttons to invite from the contacts list or another
 * way, and an embedded web page. OnCreateView only inflates the layout; OnActivityCreated finds
 * the views, wires the handlers, styles the title bar from theme attributes, loads the web page
 * and records analytics. A tap on back spins the back icon, and the nested AnimatorListener calls
 * CloseThisFragment when the spin ends. CloseThisFragment removes the fragment in a transaction
 * and reports any exception to Raygun. When the fragment pauses, it pops the back stack down to
 * and including the entry named by its Java class name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Java.Lang;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using WelvaFen.Helpers;
using Android.Graphics.Drawables;
using WelvaFen.Analytics;
using WelvaFen.Dialogs;
using WelvaFen.API;
using WelvaFen.Logics.Contacts;
using Android.Text;
using Android.Animation;
using DataObjects;
using Android.Webkit;
using Android.Graphics;
using Android.Net;
using Android.Telephony;
using Android.Provider;

namespace WelvaFen
{
    /// <summary>
    /// Fragment for the invite screen; the activity reference is set from the constructor argument
    /// or from the global context.
    /// </summary>
    public class InviteToAppFragment : Android.App.Fragment
    {
        private const string TAG = "InviteToAppFragment";
        private MainActivity m_MainActivity;
        private ImageView m_BackImageView;
        private List<Contact> m_ContactsList;
        private View m_RootView;
        public InviteToAppFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)Global.s_GlobalContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        public InviteToAppFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor 2 Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Only inflates here; the view lookups happen in OnActivityCreated, which runs after
            // this method, so m_RootView is set by then.
            m_RootView = inflater.Inflate(Resource.Layout.invite_to_app_general_screen, container, false);
            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            m_BackImageView = m_RootView.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            // The back animation is wired only when the layout contains the back image.
            if (m_BackImageView != null)
            {
                m_BackImageView.Click += new EventHandler(back_Click);
            }
            // Action bar
            LinearLayout actionBar = m_RootView.FindViewById<LinearLayout>(Resource.Id.screensTitleActionBarLinearView);
            // The resolved attribute data is used as a packed ARGB int to build the background
            // Color.
            int backgroundColorFromAttribs = ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.invite_to_app_action_bar_background_color);
            actionBar.SetBackgroundColor(new Color(backgroundColorFromAttribs));

            //Shadow
            LinearLayout shadow = m_RootView.FindViewById<LinearLayout>(Resource.Id.action_bar_shadow_linear_layout);
            shadow.Visibility = ViewStates.Gone;

            ImageView leftTitleOperationImageView = m_RootView.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView); //Backbutton
            // The drawable set here is replaced by the next line, so the icon finally shown is
            // action_bar_operation_back_material_share.
            leftTitleOperationImageView.SetImageDrawable(ResourcesUtils.resolveDrawable(m_MainActivity, Resource.Attribute.invite_to_app_action_bar_back));
            leftTitleOperationImageView.SetImageResource(Resource.Drawable.action_bar_operation_back_material_share);

            TextView titleTextView = m_RootView.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            titleTextView.Text = Resources.GetString(Resource.String.inviteToWelvafen);
            int textColor = ResourcesUtils.resolveData(m_MainActivity, Resource.Attribute.invite_to_app_action_bar_text_color);
            titleTextView.SetTextColor(new Color(textColor));
            titleTextView.Visibility = ViewStates.Visible;

            View buttonOpenContactsList_ButtonView = m_RootView.FindViewById<View>(Resource.Id.contactsListButton);
            buttonOpenContactsList_ButtonView.Click += new EventHandler(contactsListButton_Click);

            LinearLayout moreButton_Button = m_RootView.FindViewById<LinearLayout>(Resource.Id.btn_invite_friends_linear_layout_more);
            moreButton_Button.Click += moreButton_Click;

            LinearLayout wholePageButton_LinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.rlWholePage);
            // The handler is empty; subscribing still makes the page layout clickable, so taps on
            // the page background are consumed.
            wholePageButton_LinearLayout.Click += rlWholePage_Click;

            WebView wv = m_RootView.FindViewById<WebView>(Resource.Id.webView);
            WebSettings webS = wv.Settings;

            // JavaScript is turned on for the loaded page, and wide viewport with overview mode
            // scale the page to fit the view's width.
            webS.JavaScriptEnabled = true;
            webS.UseWideViewPort = true;
            webS.LoadWithOverviewMode = true;          

            wv.LoadUrl("http://games.example/welvafengame/ani/state.html");

            // Analytics are recorded only after the whole screen has been set up.
            Analytics_Fragments_Base.TrackScreen(AnalyticsWindowType.InviteToAppFragment);
            Analytics.Analytics_Fragments_Navigation.InsideNavigation(AnalyticsWindowType.InviteToAppFragment);
        }

        public override void OnPause()
        {
            base.OnPause();
            // Pops every back stack entry down to and including the most recent one named with
            // this class's Java name; nothing is popped if there is no such entry.
            m_MainActivity.FragmentManager.PopBackStack(Class.Name, Android.App.PopBackStackFlags.Inclusive);
        }

        void rlWholePage_Click(object sender, EventArgs e)
        {
        }

        void moreButton_Click(object sender, EventArgs e)
        {
            // Opens the helper's invite flow with the main activity and records it as an invite
            // made another way.
            AndroidHelpers.Invite((Android.App.Activity)m_MainActivity);
            Analytics_Fragments_WithContacts.InviteAction(AnalyticsActionType.InviteUsingAnotherWay);
        }

        void contactsListButton_Click(object sender, EventArgs e)
        {
            // Passes the hosting Activity and this fragment to the manager, then records an invite
            // made from the contacts list.
            InviteToAppManager.ShowInviteContactsListToAppFragment((MainActivity)Activity, this);
            Analytics_Fragments_WithContacts.InviteAction(AnalyticsActionType.InviteFromContactsList);
        }

        protected void back_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "back_Click Started");
            var interpolator = new Android.Views.Animations.LinearInterpolator();
            var set = new AnimatorSet();
            var animators = new List<Animator>();
            // Rotates the back icon from 180 to 360 degrees, a half turn; with 180 ms and a linear
            // interpolator this is 1 degree per millisecond.
            animators.Add(ObjectAnimator.OfFloat(m_BackImageView, "rotation", new float[] { 180, 360 }));
            set.PlayTogether(animators);
            set.SetDuration(180);
            set.SetInterpolator(interpolator);
            // The listener closes the fragment when the spin ends, so the screen disappears after
            // the animation rather than at the tap.
            set.AddListener(new AnimatorListener(this));
            set.Start();
            Logger.i(TAG, "back_Click Finished");
        }

        /// <summary>
        /// Remove the fragment from Container.
        /// </summary>
        public void CloseThisFragment()
        {
            // Any exception from the transaction is caught; it is sent in the background only when
            // a Raygun client exists, otherwise it is dropped.
            try
            {
                var fragment_transaction = m_MainActivity.FragmentManager.BeginTransaction();
                fragment_transaction.Remove(this);
                fragment_transaction.Commit();
            }
            catch (System.Exception ex)
            {
                //Raygun
                if (Mindscape.Raygun4Net.RaygunClient.Current != null)
                    Mindscape.Raygun4Net.RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
            }
        }

        /// <summary>
        /// Extends Java.Lang.Object so it can implement the Java animator listener interface; it
        /// keeps the fragment in order to close it.
        /// </summary>
        private class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            private InviteToAppFragment m_InviteToAppFragment;
            public AnimatorListener(InviteToAppFragment inviteToAppFragment)
            {
                m_InviteToAppFragment = inviteToAppFragment;
            }
            public void OnAnimationStart(Animator animation)
            {
            }
            public void OnAnimationRepeat(Animator animation)
            {
            }
            public void OnAnimationEnd(Animator animation)
            {
                // Runs when the back icon's spin ends and removes the fragment.
                m_InviteToAppFragment.CloseThisFragment();
            }
            public void OnAnimationCancel(Animator animation)
            {
            }
        }
    }
}
