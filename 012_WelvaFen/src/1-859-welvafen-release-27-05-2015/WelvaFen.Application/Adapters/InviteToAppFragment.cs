/*
 * Shows the invite-to-app screen: a title bar with a back arrow, a button that opens the
 * contacts-based invite list, a share-via button, and a web view that loads a remote animation
 * page. Share-via shows a progress dialog and hands a callback object to InviteFriendsLogics; when
 * that callback fires, the dialog is hidden on the UI thread. Back spins the arrow for 180 ms and
 * removes the fragment when the animation ends. Views are looked up in OnActivityCreated, which
 * relies on OnCreateView having already set m_RootView.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using Java.Text;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.InviteFriends;
using WelvaFen.UI;

namespace WelvaFen
{
    public class InviteToAppFragment : Fragment
    {
        private const string TAG = "InviteToAppFragment";

        private MainActivity m_MainActivity;
        private ImageView m_BackImageView;
        private View m_RootView;
        private Android.App.ProgressDialog m_WaitingProgressDialog;
        
        /// <summary>
        /// Android re-creates fragments through their public parameterless constructor. In that
        /// case the activity is taken from the global context held by GlobalLogics instead of being
        /// passed in.
        /// </summary>
        public InviteToAppFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        /// <summary>
        /// This is the constructor InviteToAppManager uses when it opens the screen.
        /// </summary>
        public InviteToAppFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor 2 Finished");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // attachToRoot is false because the fragment framework attaches the returned view to
            // the container itself.
            m_RootView = inflater.Inflate(Resource.Layout.invite_to_app_general_screen, container, false);
            return m_RootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The back arrow belongs to the shared title-bar layout, and its click handler is
            // attached only if that view is found.
            m_BackImageView = m_RootView.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            if (m_BackImageView != null)
            {
                m_BackImageView.Click += back_Click;
            }

            LinearLayout actionBarLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.screensTitleActionBarLinearView);
            LinearLayout actionBarShadow = m_RootView.FindViewById<LinearLayout>(Resource.Id.action_bar_shadow_linear_layout);
            // The action-bar shadow is hidden on this screen.
            actionBarShadow.Visibility = ViewStates.Gone;
            ImageView leftTitleOperationImageView = m_RootView.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            TextView leftTitlePartTextView = m_RootView.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            leftTitlePartTextView.Text = Resources.GetString(Resource.String.inviteToWelvafen);
            leftTitlePartTextView.Visibility = ViewStates.Visible;

            View contactsListButton = m_RootView.FindViewById<View>(Resource.Id.contactsListButton);
            contactsListButton.Click += contactsListButton_Click;

            LinearLayout shareViaLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.btn_invite_friends_linear_layout_more);
            shareViaLayout.Click += shareViaButton_Click;

            LinearLayout rlWholePage = m_RootView.FindViewById<LinearLayout>(Resource.Id.rlWholePage);
            rlWholePage.Click += rlWholePage_Click;

            Android.Webkit.WebView webView = m_RootView.FindViewById<Android.Webkit.WebView>(Resource.Id.webView);
            Android.Webkit.WebSettings webSettings = webView.Settings;
            // JavaScript is enabled so the animation page can run. UseWideViewPort and
            // LoadWithOverviewMode together make the page zoom out to fit the view's width.
            webSettings.JavaScriptEnabled = true;
            webSettings.UseWideViewPort = true;
            webSettings.LoadWithOverviewMode = true;
            webView.LoadUrl("http://animations.example/welvafengame/ani/state.html");

            Analytics_Fragments_Base.Track_Page(AnalyticsWindowType.InviteScreen);
            Analytics_Fragments_Navigation.InsideNavigation(AnalyticsWindowType.InviteScreen);
        }

        public override void OnPause()
        {
            base.OnPause();
            // Pops the back stack down to and including the entry named after this class, the name
            // used when the fragment was added. Any entries added after it, such as the invite
            // contacts list, are popped as well.
            m_MainActivity.FragmentManager.PopBackStack(Class.Name, PopBackStackFlags.Inclusive);
        }

        private void rlWholePage_Click(object sender, System.EventArgs e)
        {
        }

        private void shareViaButton_Click(object sender, System.EventArgs e)
        {
            //monkey proof
            m_WaitingProgressDialog = new ProgressDialog(m_MainActivity);
            // The dialog is kept in a field so that InviteViaFinished can hide it once the share
            // flow reports back.
            m_WaitingProgressDialog.SetMessage(m_MainActivity.GetString(Resource.String.please_wait));
            m_WaitingProgressDialog.Show();
            // The callback object forwards completion to InviteViaFinished on this fragment.
            InviteFriendsLogics.InviteVia(m_MainActivity, new InviteViaOperationsCallback(this));

            Analytics_Fragments_WithContacts.ActionTaken(AnalyticsWindowType.InviteViaScreen, AnalyticsActionType.InviteAction_Via);
            Analytics_Fragments_WithContacts.InviteAction(AnalyticsActionType.InviteAction_Via);
        }

        /// <summary>
        /// Adapts IInviteViaOperations to this fragment, forwarding its single notification.
        /// </summary>
        class InviteViaOperationsCallback : IInviteViaOperations
        {
            private InviteToAppFragment m_InviteToAppFragment;

            public InviteViaOperationsCallback(InviteToAppFragment inviteToAppFragment)
            {
                m_InviteToAppFragment = inviteToAppFragment;
            }

            public void InviteViaFinished()
            {
                m_InviteToAppFragment.InviteViaFinished();
            }
        }

        /// <summary>
        /// The dialog is hidden inside RunOnUiThread so the call runs on the UI thread whatever
        /// thread it comes from. The null check covers a completion that arrives before any dialog
        /// was created.
        /// </summary>
        public void InviteViaFinished()
        {
            m_MainActivity.RunOnUiThread(() =>
            {
                if (m_WaitingProgressDialog != null)
                {
                    m_WaitingProgressDialog.Hide();
                }
            });
        }

        internal void contactsListButton_Click(object sender, System.EventArgs e)
        {
            // Passes this fragment to the contacts-list screen, which is added on top of this one.
            InviteToAppManager.ShowInviteContactsListToAppFragment((MainActivity)Activity, this);
            Analytics_Fragments_WithContacts.InviteAction(AnalyticsActionType.InviteAction_InviteFriendsList);
        }

        /// <summary>
        /// Rotates the arrow from 180 to 360 degrees over 180 ms at a linear rate. Closing the
        /// fragment waits until the animation ends.
        /// </summary>
        protected void back_Click(object sender, System.EventArgs e)
        {
            Logger.i(TAG, "back_Click Started");
            Android.Animation.ITimeInterpolator interpolator = new Android.Views.Animations.LinearInterpolator();
            Android.Animation.AnimatorSet animatorSet = new Android.Animation.AnimatorSet();

            animatorSet.PlayTogether(Android.Animation.ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180, 360));

            animatorSet.SetDuration(180);
            animatorSet.SetInterpolator(interpolator);
            // Of the listener's callbacks, only OnAnimationEnd does anything, and it closes the
            // fragment.
            animatorSet.AddListener(new AnimatorListener(this));
            animatorSet.Start();
            Logger.i(TAG, "back_Click Finished");
        }

        class AnimatorListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
        {
            private InviteToAppFragment m_InviteToAppFragment;

            public AnimatorListener(InviteToAppFragment inviteToAppFragment)
            {
                m_InviteToAppFragment = inviteToAppFragment;
            }

            public void OnAnimationStart(Android.Animation.Animator animation)
            {
            }

            public void OnAnimationRepeat(Android.Animation.Animator animation)
            {
            }

            public void OnAnimationEnd(Android.Animation.Animator animation)
            {
                m_InviteToAppFragment.CloseThisFragment();
            }

            public void OnAnimationCancel(Android.Animation.Animator animation)
            {
            }
        }

        /// <summary>
        /// Removes this fragment in a transaction of its own. Errors are reported to Raygun rather
        /// than thrown, so no exception escapes from the animation callback.
        /// </summary>
        public void CloseThisFragment()
        {
            try
            {
                var transaction = m_MainActivity.FragmentManager.BeginTransaction();
                transaction.Remove(this);
                transaction.Commit();
            }
            catch (System.Exception e)
            {
                Raygun.SendHandledException(e);
            }
        }
    }
}
