/*
 * Opens settings screens by adding a fragment over the main activity's content area in a
 * transaction that is pushed on the back stack, so the back button closes the screen. Each entry
 * point builds one fragment and either runs the transaction inline or hands it to the shared
 * StartFragment helper. Transaction failures are reported as handled exceptions and are not
 * rethrown. The two SettingsFragment subclasses share one base layout and differ only in their
 * title, the sections they hide and the analytics window they report.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using WelvaFen.Analytics;
using WelvaFen.UI;

namespace WelvaFen
{
    public static class SettingsFragmentManager
    {
        public static void StartFragment_GeneralMenu(MainActivity mainActivity)
        {
            // Only the general menu records a navigation event before its fragment is built; the
            // experimental menu records none.
            Analytics_Fragments_Navigation.Navigation(AnalyticsWindowType.SettingsGeneral);
            Fragments.Settings.SettingsMenuListFragment_General settingsMenuListFragment_General = new Fragments.Settings.SettingsMenuListFragment_General(mainActivity);

            try
            {
                var fragmentTransaction = mainActivity.FragmentManager.BeginTransaction();
                // Add, not Replace, keeps the current screen underneath. The back-stack entry is
                // named after the fragment's Java class name, so popping it returns to the
                // previous screen.
                fragmentTransaction.Add(Android.Resource.Id.Content, settingsMenuListFragment_General).AddToBackStack(settingsMenuListFragment_General.Class.Name);
                // Commit schedules the transaction rather than running it at once. An exception
                // here, such as committing after the activity saved its state, is caught and
                // reported instead of crashing the app.
                fragmentTransaction.Commit();
            }
            catch (System.Exception e)
            {
                Helpers.Raygun.SendHandledException(e);
            }
        }

        public static void StartFragment_ExperimentalMenu(MainActivity mainActivity)
        {
            var fragment = new Fragments.Settings.SettingsMenuListFragment_Experimental(mainActivity);
            try
            {
                var fragmentTransaction = mainActivity.FragmentManager.BeginTransaction();
                fragmentTransaction.Add(Android.Resource.Id.Content, fragment).AddToBackStack(fragment.Class.Name);
                fragmentTransaction.Commit();
            }
            catch (System.Exception e)
            {
                Helpers.Raygun.SendHandledException(e);
            }
        }

        /// <summary>
        /// The preferences, calendar and privacy screens go through StartFragment, which runs the
        /// same add-and-back-stack transaction as the two menu methods above.
        /// </summary>
        public static void StartFragment_Preferences(MainActivity mainActivity)
        {
            SettingsFragment_Preferences fragment = new SettingsFragment_Preferences(mainActivity);
            StartFragment(mainActivity, fragment);
        }

        public static void StartFragment_Calendar(MainActivity mainActivity)
        {
            Fragments.Other.SettingsFragment_SyncCalendarAccounts fragment = new Fragments.Other.SettingsFragment_SyncCalendarAccounts(mainActivity);
            StartFragment(mainActivity, fragment);
        }

        public static void StartFragment_Privacy(MainActivity mainActivity)
        {
            SettingsFragment_Privacy fragment = new SettingsFragment_Privacy(mainActivity);
            StartFragment(mainActivity, fragment);
        }

        /// <summary>
        /// Adds the given fragment over Android.Resource.Id.Content and pushes it on the back
        /// stack. Any exception is sent to Raygun and swallowed, so the caller gets no sign that it
        /// failed.
        /// </summary>
        private static void StartFragment(MainActivity mainActivity, Android.App.Fragment fragment)
        {
            try
            {
                var fragmentTransaction = mainActivity.FragmentManager.BeginTransaction();
                fragmentTransaction.Add(Android.Resource.Id.Content, fragment).AddToBackStack(fragment.Class.Name);
                fragmentTransaction.Commit();
            }
            catch (System.Exception e)
            {
                Helpers.Raygun.SendHandledException(e);
            }
        }
    }

    #region Seperate fragments
    public class SettingsFragment_Preferences : SettingsFragment
    {
        private const string TAG = "SettingsFragment_Preferences";

        /// <summary>
        /// Parameterless constructor for Android to use when it recreates the fragment; this path
        /// does not pass a MainActivity to the base class.
        /// </summary>
        public SettingsFragment_Preferences() { }
        public SettingsFragment_Preferences(MainActivity mainActivity) : base(mainActivity) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = base.OnCreateView(inflater, container, savedInstanceState);

            // The base layout holds both the preference and the privacy sections. This screen sets
            // its own title and hides the two privacy blocks.
            rootView.FindViewById<TextView>(Resource.Id.leftTitlePartTextView).Text = Resources.GetString(Resource.String.preferences);
            rootView.FindViewById<LinearLayout>(Resource.Id.privacy_linear_layout).Visibility = ViewStates.Gone;
            rootView.FindViewById<LinearLayout>(Resource.Id.privacy_show_observers).Visibility = ViewStates.Gone;

            // A page view and an in-navigation event are both reported every time this view is
            // built.
            Analytics_Fragments_Base.Track_Page(AnalyticsWindowType.SettingsApp);
            Analytics_Fragments_Navigation.InsideNavigation(AnalyticsWindowType.SettingsApp);

            return rootView;
        }
    }

    public class SettingsFragment_Privacy : SettingsFragment
    {
        private const string TAG = "SettingsFragment_Privacy";

        public SettingsFragment_Privacy() { }
        public SettingsFragment_Privacy(MainActivity mainActivity) : base(mainActivity) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View rootView = base.OnCreateView(inflater, container, savedInstanceState);

            // Mirror of the preferences screen: it shows the privacy title and hides the language,
            // theme, popup and widget sections.
            rootView.FindViewById<TextView>(Resource.Id.leftTitlePartTextView).Text = Resources.GetString(Resource.String.privacy);
            rootView.FindViewById<LinearLayout>(Resource.Id.languages_linear_layout).Visibility = ViewStates.Gone;
            rootView.FindViewById<LinearLayout>(Resource.Id.themes_linear_layout).Visibility = ViewStates.Gone;
            rootView.FindViewById<LinearLayout>(Resource.Id.popup_linear_layout).Visibility = ViewStates.Gone;
            rootView.FindViewById<LinearLayout>(Resource.Id.widget_linear_layout).Visibility = ViewStates.Gone;

            Analytics_Fragments_Base.Track_Page(AnalyticsWindowType.SettingsPrivacy);
            Analytics_Fragments_Navigation.InsideNavigation(AnalyticsWindowType.SettingsPrivacy);

            return rootView;
        }
    }
    #endregion
}
