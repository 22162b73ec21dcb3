/*
 * Shows a tutorial overlay with the text passed in at construction, and removes itself from the
 * activity's fragment manager when the overlay panel or its middle button is tapped. The activity
 * reference comes from a global context in the parameterless constructor, or is passed in. If it
 * is still null in OnActivityCreated, it falls back to the hosting activity, so the removal
 * transaction has a fragment manager to use.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;
using WelvaFen.Analytics;
using WelvaFen.UI;
using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.ShareLogics;
using WelvaFen.DBAccessLayer;
using DataObjects.DataBaseObjects;

namespace WelvaFen.Fragments
{
    public class NotificationTutorialDisplayInApplication : Android.App.Fragment
    {
        #region Class Members

        private const string TAG = "NotificationTutorialDisplayInApplication";
        View m_RootView;
        private MainActivity m_MainActivity;
        private string m_MessageToDisplay;

        #endregion

        #region Class Initialization

        /// <summary>
        /// Used when the system recreates the fragment; the message stays unset, so OnCreateView
        /// puts a null text into the tutorial view.
        /// </summary>
        public NotificationTutorialDisplayInApplication()
        {
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)(GlobalLogics.s_ApplicationContext);

            Logger.i(TAG, "C'tor 1 Finished");
        }

        public NotificationTutorialDisplayInApplication(MainActivity mainActivity, string messageToDisplay)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;
            m_MessageToDisplay = messageToDisplay;

            Logger.i(TAG, "C'tor 2 Finished");
        }

        /// <summary>
        /// Inflates the layout, fills in the tutorial text and leaves only the middle button
        /// visible; the tutorial panel and that button share one handler, so tapping either one
        /// dismisses the overlay.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

            int layout = Resource.Layout.notification_48_tutorial_display_in_application;
            m_RootView = inflater.Inflate(layout, container, false);

            LinearLayout notification_48_tutorial_display_in_application = (LinearLayout)m_RootView.FindViewById<LinearLayout>(Resource.Id.notification_48_tutorial_display_in_application);

            notification_48_tutorial_display_in_application.FindViewById<TextView>(Resource.Id.tutorial_text).Text = m_MessageToDisplay;

            notification_48_tutorial_display_in_application.Click += m_notification_48_tutorial_display_in_application_Click;


            notification_48_tutorial_display_in_application.Visibility = ViewStates.Visible;
            m_RootView.FindViewById<RelativeLayout>(Resource.Id.rightButton).Visibility = ViewStates.Gone;
            m_RootView.FindViewById<RelativeLayout>(Resource.Id.leftButton).Visibility = ViewStates.Gone;

            m_RootView.FindViewById<RelativeLayout>(Resource.Id.middleButton).Click += m_notification_48_tutorial_display_in_application_Click;


            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }

        /// <summary>
        /// Removes this fragment through the stored activity's fragment manager; Commit schedules
        /// the removal rather than running it at once.
        /// </summary>
        private void  m_notification_48_tutorial_display_in_application_Click(object sender, EventArgs e)
        {
            FragmentTransaction fragmentTransaction = m_MainActivity.FragmentManager.BeginTransaction();
            fragmentTransaction.Remove(this);
            fragmentTransaction.Commit();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");

            base.OnActivityCreated(savedInstanceState);

            // Replaces the reference only when neither constructor produced one, so an activity
            // passed in explicitly is kept.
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

        #endregion

    }
}
