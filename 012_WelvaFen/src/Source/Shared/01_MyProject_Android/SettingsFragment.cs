/*
 * Builds the settings screen as an Android fragment: it inflates the layout, fills the language,
 * theme and popup spinners, loads the privacy and widget switches from stored state, and only then
 * attaches change listeners. Each spinner or switch change writes to shared preferences, profile
 * logic, theme logic or privacy logic. Language and theme changes also relaunch MainActivity, and
 * popup changes stop the contact popup service. Privacy changes finish asynchronously and report
 * back through the nested PrivacyOperationsCallback, which forwards to the fragment's *Finished
 * methods; those show a toast on the UI thread. The back arrow plays a short rotation and removes
 * the fragment when the animation ends.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Appwidgets;
using Android.Content.Res;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System.IO;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Graphics.Drawables.Shapes;
using Android.Accounts;
using Android.Content.PM;

using Android.Database;

using Android.Net;
using Android.Provider;

using Fragment = Android.App.Fragment;
using Android.Animation;

using WelvaFen.Logics;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.Notifications;
using WelvaFen.Logics.Chat;
using WelvaFen.Logics.Calendar;
using WelvaFen.Logics.MyProfile;
using WelvaFen.Logics.Privacy;

using WelvaFen.UI;
using WelvaFen.UI.UIComponents;

using WelvaFen.Helpers;
using WelvaFen.Analytics;
using WelvaFen.DBAccessLayer;
namespace WelvaFen
{
    /// <summary>
    /// The fragment holds the owning MainActivity and uses it for strings, service start and stop,
    /// activity restarts and fragment transactions, so that reference must be set before
    /// OnActivityCreated wires anything.
    /// </summary>
    public class SettingsFragment : Fragment
    {
        private const string TAG = "SettingsFragment";

        /// <summary>
        /// Each privacy switch is checked when the matching item is visible to others, the inverse
        /// of the Hidden flags on the privacy model.
        /// </summary>
        private Switch m_BatterySwitch;
        private Switch m_RingerSwitch;
        private Switch m_StateColorSwitch;
        private Switch m_TimeZoneSwitch;
        private Switch m_ShowHideWidgetSwitch;

        /// <summary>
        /// This is set by either constructor, and OnActivityCreated falls back to Activity if it is
        /// still null.
        /// </summary>
        private MainActivity m_MainActivity;
        private ImageView m_BackImageView;

        /// <summary>
        /// These two lists run in parallel: index i in the names list is the label shown in the
        /// spinner, and the same index in the values list is the locale code passed to
        /// Java.Util.Locale.
        /// </summary>
        private List<string> m_LanguagesNamesList = new List<string>();
        private List<string> m_LanguagesValuesList = new List<string>();
        /// <summary>
        /// The array always has two entries, and the spinner position is an index into it;
        /// m_CurrentlySelectedThemeIndex records the theme active when the screen was built.
        /// </summary>
        private string[] m_ThemesNamesList;
        private int m_CurrentlySelectedThemeIndex;

        /// <summary>
        /// Only widgetSpinner_ItemSelected reads or writes this; it starts at 0, so index 0 counts
        /// as the current choice until a different one is picked.
        /// </summary>
        int m_CurrentlySelectedWidgetIndex;

        View m_RootView;

        /// <summary>
        /// Android recreates fragments through the public parameterless constructor, so this one
        /// takes the activity from the global context instead of an argument.
        /// </summary>
        public SettingsFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");

            m_MainActivity = (MainActivity)GlobalLogics.s_MainActivityContext;

            Logger.i(TAG, "C'tor 1 Finished");
        }

        /// <summary>
        /// This stores the given activity directly; OnActivityCreated still replaces it with
        /// Activity if null was passed.
        /// </summary>
        public SettingsFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");

            m_MainActivity = mainActivity;

            Logger.i(TAG, "C'tor 2 Finished");
        }

        /// <summary>
        /// The view is only inflated here; every lookup and listener is set up later in
        /// OnActivityCreated using m_RootView.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnCreateView Started");

            base.OnCreateView(inflater, container, savedInstanceState);

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            m_RootView = inflater.Inflate(Resource.Layout.settings, container, false);

            Logger.i(TAG, "OnCreateView Finished");

            return m_RootView;
        }

        /// <summary>
        /// The order is setup first, listeners last: each control gets its stored value before its
        /// handler is attached, so loading the screen does not itself save preferences or start
        /// privacy updates.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Logger.i(TAG, "OnActivityCreated Started");

            base.OnActivityCreated(savedInstanceState);

            // This covers the parameterless constructor running before the global activity context
            // was set.
            if (m_MainActivity == null)
            {
                m_MainActivity = (MainActivity)Activity;
            }

            // The back arrow is optional in the layout; the title text view and the other rows are
            // assumed to exist and are used without null checks.
            m_BackImageView = m_RootView.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            if (m_BackImageView != null)
            {
                m_BackImageView.Click += back_Click;
            }

            TextView leftTitlePartTextView = m_RootView.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            leftTitlePartTextView.Text = Resources.GetString(Resource.String.Settings);
            leftTitlePartTextView.Visibility = ViewStates.Visible;

            LinearLayout observersButton = m_RootView.FindViewById<LinearLayout>(Resource.Id.privacy_show_observers);
            observersButton.Click += observers_button_Click;
            m_BatterySwitch = m_RootView.FindViewById<Switch>(Resource.Id.switchBattery);
            m_RingerSwitch = m_RootView.FindViewById<Switch>(Resource.Id.switchRinger);
            m_StateColorSwitch = m_RootView.FindViewById<Switch>(Resource.Id.switchStateColor);
            m_TimeZoneSwitch = m_RootView.FindViewById<Switch>(Resource.Id.switchTimezone);

            // Each languages_array item is one "name,value" string, for example "English,en",
            // which is split at the comma into the display name and the locale code.
            Spinner languageSpinner = m_RootView.FindViewById<Spinner>(Resource.Id.languageSpinner);
            ArrayAdapter adapter = ArrayAdapter.CreateFromResource(Android.App.Application.Context, Resource.Array.languages_array, Android.Resource.Layout.SimpleSpinnerItem);
            m_LanguagesNamesList.Clear();
            m_LanguagesValuesList.Clear();
            // An item without a comma throws IndexOutOfRange at Split(',')[1]; the lists are
            // cleared first so a second OnActivityCreated does not add duplicates.
            for (int i = 0; i < adapter.Count; i++)
            {
                m_LanguagesNamesList.Add(adapter.GetItem(i).ToString().Split(',')[0]);
                m_LanguagesValuesList.Add(adapter.GetItem(i).ToString().Split(',')[1]);
            }

            // The closed spinner uses a value-only layout, and the open dropdown uses
            // settings_drop_down_item.
            ArrayAdapter<String> languagesAdapter = new ArrayAdapter<String>(Android.App.Application.Context, Resource.Layout.settings_drop_down_item_closed_value_only, Resource.Id.drop_down_item_value_textview, m_LanguagesNamesList);
            languagesAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);
            languageSpinner.Adapter = languagesAdapter;

            // The profile stores the language by display name, so the lookup matches against
            // m_LanguagesNamesList; an unknown or missing name falls back to position 0.
            string currentLang = MyProfileLogics.GetMyProfileProperties().MyLanguage;
            int position = GetLanguagePosition(currentLang);
            languageSpinner.SetSelection(position);
            languageSpinner.ItemSelected += languageSpinner_ItemSelected;


            // theme
            Spinner themeSpinner = m_RootView.FindViewById<Spinner>(Resource.Id.themeSpinner);
            // The current theme name is compared with the two localized theme strings to find the
            // starting index.
            string oldThemeName = ThemesManager.GetCurrentThemeStringName(m_MainActivity);

            // If the current theme matches neither name, index 0 (the first theme) stays selected.
            m_CurrentlySelectedThemeIndex = 0;
            m_ThemesNamesList = new string[2];

            m_ThemesNamesList[0] = m_MainActivity.GetString(Resource.String.theme_light_welvafen);
            if (oldThemeName.Equals(m_ThemesNamesList[0]))
            {
                m_CurrentlySelectedThemeIndex = 0;
            }

            m_ThemesNamesList[1] = m_MainActivity.GetString(Resource.String.theme_light_blue);
            if (oldThemeName.Equals(m_ThemesNamesList[1]))
            {
                m_CurrentlySelectedThemeIndex = 1;
            }

            // SetSelection runs before ItemSelected is subscribed, and the handler ignores a
            // selection equal to m_CurrentlySelectedThemeIndex, so showing the current theme never
            // restarts the activity.
            ArrayAdapter<String> themesAdapter = new ArrayAdapter<String>(Android.App.Application.Context, Resource.Layout.settings_drop_down_item_closed_value_only, Resource.Id.drop_down_item_value_textview, m_ThemesNamesList);
            themesAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);
            themeSpinner.Adapter = themesAdapter;
            themeSpinner.SetSelection(m_CurrentlySelectedThemeIndex);
            themeSpinner.ItemSelected += themeSpinner_ItemSelected;


            // popup type
            Spinner popupTypeSpinner = m_RootView.FindViewById<Spinner>(Resource.Id.popupTypeSpinner);
            // Spinner position is the stored popup type: 0 is the full popup and 1 is the small
            // one, as read back by GetPopupType and written by SetPopupType.
            string[] popupTypeStringArray = new string[2];
            popupTypeStringArray[0] = m_MainActivity.GetString(Resource.String.popup_type_full);
            popupTypeStringArray[1] = m_MainActivity.GetString(Resource.String.popup_type_small);
            ArrayAdapter<String> popupTypeAdapter = new ArrayAdapter<String>(Android.App.Application.Context, Resource.Layout.settings_preference_display_type, Resource.Id.drop_down_item_value_textview, popupTypeStringArray);
            popupTypeAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);
            popupTypeSpinner.Adapter = popupTypeAdapter;

            // The stored integer is used directly as the position, so it must be 0 or 1.
            int selectedPopupType = WelvaFenSharedPreferences.GetPopupType();
            popupTypeSpinner.SetSelection(selectedPopupType);

            popupTypeSpinner.ItemSelected += popupTypeSpinner_ItemSelected;

            // popup time
            Spinner popupTimeSpinner = m_RootView.FindViewById<Spinner>(Resource.Id.popupTimeSpinner);
            // Positions map to stored durations in milliseconds: 0 is 15000, 1 is 30000, and 2 is
            // -1, meaning the popup stays for the whole call.
            string[] popupTimeStringArray = new string[3];
            popupTimeStringArray[0] = m_MainActivity.GetString(Resource.String.settings_preference_display_time_15_seconds);
            popupTimeStringArray[1] = m_MainActivity.GetString(Resource.String.settings_preference_display_time_30_seconds);
            popupTimeStringArray[2] = m_MainActivity.GetString(Resource.String.settings_preference_display_time_while_in_a_call);
            ArrayAdapter<String> popupTimeAdapter = new ArrayAdapter<String>(Android.App.Application.Context, Resource.Layout.settings_preference_display_time, Resource.Id.drop_down_item_value_textview, popupTimeStringArray);
            popupTimeAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);
            popupTimeSpinner.Adapter = popupTimeAdapter;

            // Any stored value other than 15000, 30000 or -1 shows the 30-second item; for
            // example, 20000 selects position 1, and the stored 20000 is kept until the user picks
            // an item.
            int currentlySelectedPopupTypeTime = WelvaFenSharedPreferences.GetPopupTime();
            if (currentlySelectedPopupTypeTime != -1)
            {
                switch (currentlySelectedPopupTypeTime)
                {
                    case 15000:

                        popupTimeSpinner.SetSelection(0);

                        break;

                    case 30000:

                        popupTimeSpinner.SetSelection(1);

                        break;

                    default:

                        popupTimeSpinner.SetSelection(1);

                        break;
                }
            }
            else
            {
                // -1 is the "while in a call" value written by popupTimeSpinner_ItemSelected for
                // position 2.
                popupTimeSpinner.SetSelection(2);
            }

            popupTimeSpinner.ItemSelected += popupTimeSpinner_ItemSelected;

            // show/hide notification widget
            m_ShowHideWidgetSwitch = m_RootView.FindViewById<Switch>(Resource.Id.widgetSwitch);
            // The saved flag is applied before CheckedChange is attached, so restoring it does not
            // send a start or stop intent to the widget service.
            bool showNotificationWidgetSwitch = WelvaFenSharedPreferences.GetIsDisplayNotificationWidget();
            m_ShowHideWidgetSwitch.Checked = showNotificationWidgetSwitch;
            m_ShowHideWidgetSwitch.CheckedChange += widgetSwitch_CheckedChange;

            
            // Tapping the whole row flips the switch, which raises CheckedChange and runs the same
            // handler as touching the switch itself.
            LinearLayout showHideWidgetLinearLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.showHideWidgetLinearLayout);
            showHideWidgetLinearLayout.Click += showHideWidgetLinearLayout_Click;
            
            // The handler does nothing; a click listener makes the page layout clickable, so taps
            // on empty areas are consumed by it.
            LinearLayout parentLayout = m_RootView.FindViewById<LinearLayout>(Resource.Id.rlWholePage);
            parentLayout.Click += rlWholePage_Click;

            // Each privacy row toggles its switch, and the switch's CheckedChange handler sends
            // the change to PrivacyLogics.
            LinearLayout rlBattrey = m_RootView.FindViewById<LinearLayout>(Resource.Id.privacyBatteryLinearLayout);
            rlBattrey.Click += rlBattrey_Click;

            LinearLayout rlColor = m_RootView.FindViewById<LinearLayout>(Resource.Id.privacyColorLinearLayout);
            rlColor.Click += rlColor_Click;

            LinearLayout rlSound = m_RootView.FindViewById<LinearLayout>(Resource.Id.privacySoundLinearLayout);
            rlSound.Click += rlSound_Click;

            LinearLayout rlTimeZone = m_RootView.FindViewById<LinearLayout>(Resource.Id.privacyTimezoneLinearLayout);
            rlTimeZone.Click += rlTimeZone_Click;

            // The privacy model is read once here; the switches are not refreshed from it again
            // while the screen is open.
            MyPrivacyModel myPrivacyProperties = PrivacyLogics.GetMyPrivacyProperties(); 

            // A Hidden flag of true shows as unchecked, so a checked switch means others may see
            // that item.
            m_BatterySwitch.Checked = !myPrivacyProperties.BatteryStatusHidden;
            m_RingerSwitch.Checked = !myPrivacyProperties.PhoneRingerModeHidden;
            m_StateColorSwitch.Checked = !myPrivacyProperties.ColorStateHidden;
            m_TimeZoneSwitch.Checked = !myPrivacyProperties.TimeZoneHidden;

            // CriticalStateHidden only chooses the explanation text; no switch here changes it.
            TextView tvAvailabilityState = m_RootView.FindViewById<TextView>(Resource.Id.tvCriticalStateExplain);
            tvAvailabilityState.Text = myPrivacyProperties.CriticalStateHidden ? Resources.GetString(Resource.String.generalAvailability) : Resources.GetString(Resource.String.specificAvailability);

            // These are attached after the Checked values above are set, because setting Checked
            // to a different value raises CheckedChange.
            m_BatterySwitch.CheckedChange += switchBattery_CheckedChange;
            m_RingerSwitch.CheckedChange += switchRinger_CheckedChange;
            m_StateColorSwitch.CheckedChange += switchStateColor_CheckedChange;
            m_TimeZoneSwitch.CheckedChange += switchTimeZone_CheckedChange;

            // Results of the privacy changes come back through this callback object, which
            // forwards each one to the matching *Finished method on this fragment.
            PrivacyLogics.GetInstance(m_MainActivity).SetPrivacyOperationsCallback(new PrivacyOperationsCallback(this));

            Logger.i(TAG, "OnActivityCreated Finished");
        }
        
        /// <summary>
        /// Index 0 means show the notification widget and index 1 means hide it; when the index
        /// differs from m_CurrentlySelectedWidgetIndex, the preference is saved and a start or stop
        /// intent goes to the widget service.
        /// </summary>
        void widgetSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Logger.i(TAG, "widgetSpinner_ItemSelected Started");

            var selectedIndex = ((Spinner)sender).SelectedItemPosition;
            // A repeated selection of the same index only logs, so no service intent is sent.
            if (selectedIndex == m_CurrentlySelectedWidgetIndex)
            {
                Logger.i(TAG, "widgetSpinner_ItemSelected Finished - no change in selection");
            }
            else
            {
                m_CurrentlySelectedWidgetIndex = selectedIndex;

                // The index is recorded before this check, so a later pick of the same index is
                // treated as unchanged even though nothing was applied.
                if(GlobalLogics.s_WidgetNotificationServiceType == null)
                {
                    Logger.i(TAG, "widgetSpinner_ItemSelected Finished - widget not defined");
                    return;
                }

                Analytics_Widget.ChangedShowHideWidgetSettings();

                Intent hideShowNotificationWidgetSerivceIntent = new Intent(m_MainActivity, GlobalLogics.s_WidgetNotificationServiceType);

                // Any index other than 0 or 1 saves nothing and adds no "view" extra, but the
                // service is still started with the bare intent.
                if (selectedIndex == 0)
                {
                    WelvaFenSharedPreferences.SetIsDisplayNotificationWidget(true);
                    hideShowNotificationWidgetSerivceIntent.PutExtra("view", "start");

                    Logger.i(TAG, "widgetSpinner_ItemSelected - widget to be started");
                }
                else if (selectedIndex == 1)
                {
                    WelvaFenSharedPreferences.SetIsDisplayNotificationWidget(false);
                    hideShowNotificationWidgetSerivceIntent.PutExtra("view", "stop");

                    Logger.i(TAG, "widgetSpinner_ItemSelected - widget to be stopped");
                }

                m_MainActivity.StartService(hideShowNotificationWidgetSerivceIntent);
            }

            Logger.i(TAG, "widgetSpinner_ItemSelected Finished");
        }

        /// <summary>
        /// Leaving the screen pops the back stack, so returning to the activity does not bring this
        /// fragment back.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            // Inclusive pops the entry named with this fragment's Java class name and every entry
            // above it, not only the top one.
            m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);
        }

        #region Listeners

        /// <summary>
        /// The four privacy row handlers, and the widget row handler below, only flip their switch;
        /// the save happens in the switch's CheckedChange handler.
        /// </summary>
        private void rlTimeZone_Click(object sender, EventArgs e)
        {
            m_TimeZoneSwitch.Checked = !m_TimeZoneSwitch.Checked;
        }

        private void rlSound_Click(object sender, EventArgs e)
        {
            m_RingerSwitch.Checked = !m_RingerSwitch.Checked;
        }

        private void rlColor_Click(object sender, EventArgs e)
        {
            m_StateColorSwitch.Checked = !m_StateColorSwitch.Checked;
        }

        private void rlBattrey_Click(object sender, EventArgs e)
        {
            m_BatterySwitch.Checked = !m_BatterySwitch.Checked;
        }

        private void showHideWidgetLinearLayout_Click(object sender, EventArgs e)
        {
            m_ShowHideWidgetSwitch.Checked = !m_ShowHideWidgetSwitch.Checked;
        }

        /// <summary>
        /// The observers list opens only when DeviceUtils reports an internet connection; otherwise
        /// a title-only alert is shown.
        /// </summary>
        private void observers_button_Click(object sender, EventArgs e)
        {
            if (DeviceUtils.IsConnectedToInternet(m_MainActivity))
            {
                Fragments.Other.PrivacyListFragment.StartFragment((MainActivity)m_MainActivity);
            }
            else
            {
                // The dialog is built on Activity, not on the application context, because an
                // AlertDialog needs an activity window.
                AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
                builder.SetTitle(Application.Context.Resources.GetString(Resource.String.no_connection_dialog));
                builder.Create();
                builder.Show();
            }
        }

        /// <summary>
        /// The current profile language is used as the baseline rather than a stored index, so an
        /// event that reports the language already in the profile, including one raised by the
        /// initial SetSelection, returns early without a restart.
        /// </summary>
        private void languageSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;
            int selectedIndex = spinner.SelectedItemPosition;

            string currentLang = MyProfileLogics.GetMyProfileProperties().MyLanguage;
            int position = GetLanguagePosition(currentLang);

            if (selectedIndex == position)
            {
                return;
            }

            // The profile gets both the display name and the locale code from the same index of
            // the parallel lists.
            MyProfileLogics.ChangeMyLanguage(m_LanguagesNamesList[selectedIndex], m_LanguagesValuesList[selectedIndex]);

            Analytics_Fragments_Settings.SettingActionTaken(AnalyticsWindowType.Main, AnalyticsActionType.Activated_Language);

            // Both the JVM default locale and the resource configuration are switched, so strings
            // looked up from now on use the new language.
            Java.Util.Locale locale = new Java.Util.Locale(m_LanguagesValuesList[selectedIndex]);
            Java.Util.Locale.Default = locale;
            Configuration config = Resources.Configuration;
            config.Locale = locale;
            Resources.UpdateConfiguration(config, Resources.DisplayMetrics);

            // A running contact popup service is stopped before the activity is relaunched; the
            // stop is skipped when no popup service type is registered.
            if (GlobalLogics.s_WelvafenContactPopupType != null)
            {
                Intent intent = new Intent(m_MainActivity, GlobalLogics.s_WelvafenContactPopupType);
                m_MainActivity.StopService(intent);
            }

            // MainActivity starts again and the current one finishes, which rebuilds every screen
            // under the new locale and ends this fragment with it.
            m_MainActivity.StartActivity(typeof(MainActivity));
            m_MainActivity.Finish();
        }

        /// <summary>
        /// This is a linear search by display name that returns the first matching index; with
        /// names A, B, C and currentLang "B" it returns 1, and with no match it returns 0.
        /// </summary>
        private int GetLanguagePosition(String currentLang)
        {
            int position = 0;

            for (int i = 0; i < m_LanguagesNamesList.Count; i++)
            {
                if (m_LanguagesNamesList[i].ToString() == currentLang)
                {
                    position = i;
                    return position;
                }
            }

            return position;
        }


        //// theme ///
        private void themeSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The handler compares the selection with the theme index captured in
            // OnActivityCreated, so only a real change saves the theme and restarts.
            var spinner = (Spinner)sender;
            int selectedIndex = spinner.SelectedItemPosition;

            if (selectedIndex == m_CurrentlySelectedThemeIndex)
            {
                return;
            }

            // The stored theme is set by its localized display name, the same string ThemesManager
            // returned as the current name.
            string theme = m_ThemesNamesList[selectedIndex];
            ThemesManager.SetThemeByStringName(m_MainActivity, theme);

            // The activity is recreated so that the new theme is applied when its views are built
            // again.
            m_MainActivity.StartActivity(typeof(MainActivity));
            m_MainActivity.Finish();
        }


        /// <summary>
        /// The selected position is saved as the popup type with no check for an unchanged value,
        /// and a running contact popup service is stopped.
        /// </summary>
        private void popupTypeSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;
            int selectedIndex = spinner.SelectedItemPosition;

            // The saved value is the raw spinner position, which OnActivityCreated later passes to
            // SetSelection again.
            WelvaFenSharedPreferences.SetPopupType(selectedIndex);

            if (GlobalLogics.s_WelvafenContactPopupType != null)
            {
                Intent intent = new Intent(m_MainActivity, GlobalLogics.s_WelvafenContactPopupType);
                m_MainActivity.StopService(intent);
            }
        }

        /// <summary>
        /// The position is turned into a duration and saved, then the contact popup service is
        /// stopped, even when the value did not change.
        /// </summary>
        private void popupTimeSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;
            int selectedIndex = spinner.SelectedItemPosition;

            // A position outside 0 to 2 writes nothing, but the service is still stopped below.
            switch (selectedIndex)
            {
                case 0:

                    WelvaFenSharedPreferences.SetPopupTime(15000);

                    break;

                case 1:

                    WelvaFenSharedPreferences.SetPopupTime(30000);

                    break;

                case 2: // while in a call - always displayed

                    WelvaFenSharedPreferences.SetPopupTime(-1);

                    break;
            }

            // The stop is skipped when GlobalLogics has no popup service type registered.
            if (GlobalLogics.s_WelvafenContactPopupType != null)
            {
                Intent intent = new Intent(m_MainActivity, GlobalLogics.s_WelvafenContactPopupType);
                m_MainActivity.StopService(intent);
            }
        }


        /// <summary>
        /// This is attached only so the page container consumes clicks; it returns at once.
        /// </summary>
        private void rlWholePage_Click(object sender, EventArgs e)
        {
            return;
        }

        #endregion

        #region animation staff

        /// <summary>
        /// The back arrow turns from 180 to 360 degrees in 180 ms at a constant rate;
        /// AnimatorListener removes the fragment when the animation ends.
        /// </summary>
        protected void back_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "back_Click Started");

            ITimeInterpolator interpolationImage = new LinearInterpolator();
            AnimatorSet animatorSetImage = new AnimatorSet();
            // The start angle is 40 + 140 = 180, so the arrow makes a half turn to its upright
            // position.
            animatorSetImage.PlayTogether(
                ObjectAnimator.OfFloat(m_BackImageView, "rotation", 40 + 140, 360)
            );

            animatorSetImage.SetDuration(180);
            animatorSetImage.SetInterpolator(interpolationImage);

            // The fragment is closed from OnAnimationEnd, so the user sees the full turn before
            // the view disappears.
            animatorSetImage.AddListener(new AnimatorListener(this));
            animatorSetImage.Start();

            FragmentManager.GetBackStackEntryAt(0);

            Logger.i(TAG, "back_Click Finished");
        }

        /// <summary>
        /// This adapts the Java animator listener interface; only the end event is acted on, and a
        /// cancelled animation leaves the fragment open.
        /// </summary>
        private class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            private SettingsFragment m_SettingsFragment;

            public AnimatorListener(SettingsFragment settingsFragment)
            {
                m_SettingsFragment = settingsFragment;
            }

            public void OnAnimationStart(Animator animation)
            {
            }

            public void OnAnimationRepeat(Animator animation)
            {
            }

            /// <summary>
            /// After a normal finish, Android also calls OnAnimationEnd after OnAnimationCancel, so
            /// this can be reached either way.
            /// </summary>
            public void OnAnimationEnd(Animator animation)
            {
                m_SettingsFragment.CloseThisFragment();
            }

            public void OnAnimationCancel(Animator animation)
            {
            }
        }

        /// <summary>
        /// The fragment is removed through a plain transaction on the activity's fragment manager;
        /// a failure is logged and sent to Raygun instead of being thrown.
        /// </summary>
        protected void CloseThisFragment()
        {
            Logger.i(TAG, "CloseThisFragment Started");

            try
            {
                // Commit can throw IllegalStateException if the activity has already saved its
                // state, which is one case the catch covers.
                FragmentTransaction fragmentTransaction = m_MainActivity.FragmentManager.BeginTransaction();
                fragmentTransaction.Remove(this);
                fragmentTransaction.Commit();
            }
            catch (Exception e)
            {
                Logger.e(TAG, "CloseThisFragment Failed", e);
                Raygun.SendHandledException(e);
            }

            Logger.i(TAG, "CloseThisFragment Finished");
        }
        #endregion

        /// <summary>
        /// A checked switch saves "display widget" as true and sends a start intent; unchecked
        /// saves false and sends a stop intent. Both go through StartService with a "view" extra.
        /// </summary>
        private void widgetSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            Logger.i(TAG, "widgetSwitch_CheckedChange Started");

            // Without a registered widget service type, the handler returns before saving the
            // preference or logging analytics, while the switch keeps its new visual state.
            if (GlobalLogics.s_WidgetNotificationServiceType == null)
            {
                Logger.i(TAG, "widgetSwitch_CheckedChange Finished - widget not defined");
                return;
            }

            Analytics_Widget.ChangedShowHideWidgetSettings();

            Intent hideShowNotificationWidgetSerivceIntent = new Intent(m_MainActivity, GlobalLogics.s_WidgetNotificationServiceType);

            // e.IsChecked is the new state, so it is the value to save.
            if (e.IsChecked)
            {
                Logger.i(TAG, "widgetSwitch_CheckedChange - Widget to be started");

                WelvaFenSharedPreferences.SetIsDisplayNotificationWidget(true);
                hideShowNotificationWidgetSerivceIntent.PutExtra("view", "start");
            }
            else
            {
                Logger.i(TAG, "widgetSwitch_CheckedChange - Widget to be stopped");

                WelvaFenSharedPreferences.SetIsDisplayNotificationWidget(false);
                hideShowNotificationWidgetSerivceIntent.PutExtra("view", "stop");
            }

            // StartService delivers both the start and the stop command; the service reads the
            // "view" extra to decide what to do.
            m_MainActivity.StartService(hideShowNotificationWidgetSerivceIntent);

            Logger.i(TAG, "widgetSwitch_CheckedChange Finished");
        }

        #region privacy

        /// <summary>
        /// Each privacy handler passes "visible to others" (the checked state) to PrivacyLogics;
        /// the result arrives later through PrivacyOperationsCallback.
        /// </summary>
        private void switchBattery_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            PrivacyLogics.GetInstance(m_MainActivity).SetBatteryVisibility(e.IsChecked);
        }

        private void switchRinger_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            PrivacyLogics.GetInstance(m_MainActivity).SetRingerVisibility(e.IsChecked);
        }

        private void switchStateColor_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            PrivacyLogics.GetInstance(m_MainActivity).SetColorVisibility(e.IsChecked);
        }

        private void switchTimeZone_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            PrivacyLogics.GetInstance(m_MainActivity).SetTimeZoneVisibility(e.IsChecked);
        }

        /// <summary>
        /// The four *Finished methods share one pattern: on failure they show a "not saved" toast,
        /// and on success they log analytics and show a message naming the new visibility.
        /// </summary>
        public void ChangeBatteryVisiblityFinished(bool allowOthersToSee, bool operationSucceeded)
        {
            // The callback may arrive off the main thread, and Toast must be shown on the UI
            // thread, so the work is posted through RunOnUiThread.
            m_MainActivity.RunOnUiThread(() =>
                {
                    if (!operationSucceeded)
                    {
                        Toast.MakeText(Android.App.Application.Context, Android.App.Application.Context.Resources.GetString(Resource.String.PrefNotSaved), ToastLength.Short).Show();
                    }
                    else
                    {
                        MyProfileLogics.GetMyProfileProperties();

                        // The analytics call takes the hidden flag, which is the inverse of
                        // allowOthersToSee.
                        Analytics_Fragments_Settings.Preferences(AnalyticsSettingsActionType.BatteryStatus, !allowOthersToSee);

                        string messageToShow = Application.Context.Resources.GetString(allowOthersToSee ? Resource.String.PrefSavedBatteryNotHidden : Resource.String.PrefSavedBatteryHidden);

                        Toast.MakeText(Android.App.Application.Context, messageToShow, ToastLength.Short).Show();
                    }
                }
            );
        }

        /// <summary>
        /// The ringer result is reported under the PhoneStates analytics type; a failure does not
        /// turn the switch back, so it keeps the value the user set.
        /// </summary>
        public void ChangeRingerVisiblityFinished(bool allowOthersToSee, bool operationSucceeded)
        {
            m_MainActivity.RunOnUiThread(() =>
                {

                    if (!operationSucceeded)
                    {
                        Toast.MakeText(Android.App.Application.Context, Android.App.Application.Context.Resources.GetString(Resource.String.PrefNotSaved), ToastLength.Short).Show();
                    }
                    else
                    {
                        Analytics_Fragments_Settings.Preferences(AnalyticsSettingsActionType.PhoneStates, !allowOthersToSee);

                        string messageToShow = Application.Context.Resources.GetString(allowOthersToSee ? Resource.String.PrefSavedRingerNotHidden : Resource.String.PrefSavedRingerHidden);

                        Toast.MakeText(Android.App.Application.Context, messageToShow, ToastLength.Short).Show();
                    }
                }
            );
        }

        /// <summary>
        /// The state-colour switch is reported as availability: the State analytics type and the
        /// availability toast strings.
        /// </summary>
        public void ChangeColorVisiblityFinished(bool allowOthersToSee, bool operationSucceeded)
        {
            m_MainActivity.RunOnUiThread(() =>
                {
                    if (!operationSucceeded)
                    {
                        Toast.MakeText(Android.App.Application.Context, Android.App.Application.Context.Resources.GetString(Resource.String.PrefNotSaved), ToastLength.Short).Show();
                    }
                    else
                    {
                        Analytics_Fragments_Settings.Preferences(AnalyticsSettingsActionType.State, !allowOthersToSee);

                        string messageToShow = Application.Context.Resources.GetString(allowOthersToSee ? Resource.String.PrefSavedAvailabilityNotHidden : Resource.String.PrefSavedAvailabilityHidden);

                        Toast.MakeText(Android.App.Application.Context, messageToShow, ToastLength.Short).Show();
                    }
                }
            );
        }

        /// <summary>
        /// The time-zone result follows the same failure-toast or analytics-and-toast pattern as
        /// the other three.
        /// </summary>
        public void ChangeTimeZoneVisiblityFinished(bool allowOthersToSee, bool operationSucceeded)
        {
            m_MainActivity.RunOnUiThread(() =>
                {
                    if (!operationSucceeded)
                    {
                        Toast.MakeText(Android.App.Application.Context, Android.App.Application.Context.Resources.GetString(Resource.String.PrefNotSaved), ToastLength.Short).Show();
                    }
                    else
                    {
                        Analytics_Fragments_Settings.Preferences(AnalyticsSettingsActionType.TimeZone, !allowOthersToSee);

                        string messageToShow = Application.Context.Resources.GetString(allowOthersToSee ? Resource.String.PrefSavedTimezoneNotHidden : Resource.String.PrefSavedTimezoneHidden);

                        Toast.MakeText(Android.App.Application.Context, messageToShow, ToastLength.Short).Show();
                    }
                }
            );
        }

        #endregion

        /// <summary>
        /// IPrivacyOperations is implemented here as a thin forwarder, so PrivacyLogics holds this
        /// object rather than the fragment; each method calls the fragment method of the same name
        /// with the same arguments.
        /// </summary>
        public class PrivacyOperationsCallback : IPrivacyOperations
        {
            private SettingsFragment m_SettingsFragment;

            public PrivacyOperationsCallback(SettingsFragment settingsFragment)
            {
                m_SettingsFragment = settingsFragment;
            }

            public void ChangeBatteryVisiblityFinished(bool allowOthersToSee, bool operationSucceeded)
            {
                m_SettingsFragment.ChangeBatteryVisiblityFinished(allowOthersToSee, operationSucceeded);
            }

            public void ChangeRingerVisiblityFinished(bool allowOthersToSee, bool operationSucceeded)
            {
                m_SettingsFragment.ChangeRingerVisiblityFinished(allowOthersToSee, operationSucceeded);
            }

            public void ChangeColorVisiblityFinished(bool allowOthersToSee, bool operationSucceeded)
            {
                m_SettingsFragment.ChangeColorVisiblityFinished(allowOthersToSee, operationSucceeded);
            }

            public void ChangeTimeZoneVisiblityFinished(bool allowOthersToSee, bool operationSucceeded)
            {
                m_SettingsFragment.ChangeTimeZoneVisiblityFinished(allowOthersToSee, operationSucceeded);
            }
        }
    } // end of class

} // end of namespace
