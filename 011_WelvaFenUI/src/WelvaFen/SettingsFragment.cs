/*
 * Shows and edits the user's app settings: language, theme, call popup type, privacy switches and
 * the critical-state option. OnCreate takes the shared user from UserUtils.User, and OnCreateView
 * builds the spinners and switches from it and the stored preferences before hooking up their
 * handlers. Each change writes the modified user back through UserUtils.User, and privacy changes
 * also go to the server through the server access layer, followed by a full state update. Language
 * and theme changes restart MainActivity so the new locale or theme applies to freshly built
 * views. The back button plays a rotation and removes the fragment when the animation ends.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Locations;
using Android.Content;
using Android.Database;

using DataObjects;
using WelvaFen.Communication;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Helpers.Initializers;
using WelvaFen.ResponseHandler;
using WelvaFen.ResponseHandler.SignIn;
using WelvaFen.ResponseHandler.SettingsFragment;
using SharedCommuncationObjects;
using SharedCommuncationObjects.Available;

using WelvaFen.Logics;
using WelvaFen.PhoneState;

namespace WelvaFen
{
    /// <summary>
    /// Keeps the host MainActivity for string lookups, stopping the popup service, restarting the
    /// activity and fragment transactions. The User object read in OnCreate is changed in place by
    /// every handler and then assigned back to UserUtils.User.
    /// </summary>
    public class SettingsFragment : Android.App.Fragment
    {
        #region Members

        private const string TAG = "SettingsFragment";
        private User user;
        /// <summary>
        /// Taken from the global resources when the fragment object is constructed, so every
        /// handler here uses that same access layer instance.
        /// </summary>
        private ServerAccessLayer sal = Global.Resources.ServerAccessLayer;
        /// <summary>
        /// Each switch shows the inverse of a stored flag: checked means the indicator is not
        /// hidden, so handlers send and store !IsChecked.
        /// </summary>
        private Switch m_BatterySwitch, m_RingerSwitch, m_StateColorSwitch;
        private Switch m_TimeZoneSwitch;
        private MainActivity m_MainActivity;
        /// <summary>
        /// Parallel lists filled together in OnCreateView: index i of the names list is the display
        /// name and index i of the values list is the locale code for the same entry.
        /// </summary>
        private List<string> m_LanguagesNamesList = new List<string>();
        private List<string> m_LanguagesValuesList = new List<string>();
        private ImageView m_BackImageView;
        private string[] m_ThemesNamesList;
        /// <summary>
        /// Index of the theme that is already applied, compared in themeSpinner_ItemSelected so
        /// that selecting it again does not restart the activity.
        /// </summary>
        private int m_CurrentlySelectedThemeIndex;
        /// <summary>
        /// Position in this array equals the stored popup type value, so the spinner index can be
        /// saved directly.
        /// </summary>
        private string[] m_PopupTypesNamesList;

        #endregion

        #region Ctor

        /// <summary>
        /// Used when Android recreates the fragment without arguments; the activity comes from the
        /// global context, and the cast throws InvalidCastException if that context is not a
        /// MainActivity.
        /// </summary>
        public SettingsFragment()
        {
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)Global.s_GlobalContext;
            Logger.i(TAG, "C'tor 1 Finished");
        }

        public SettingsFragment(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor 2 Finished");
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // OnCreateView reads user.Language and the hidden flags, so this must run first, which
            // the fragment lifecycle order ensures.
            user = UserUtils.User;
        }

        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.settings, container, false);

            #region General Controls

            m_BackImageView = view.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            // Only the back image is null-checked; the other lookups below assume the settings
            // layout contains every id.
            if (m_BackImageView != null)
            {
                m_BackImageView.Click += new EventHandler(back_Click);
            }

            TextView titleTextview = view.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            titleTextview.Text = this.Resources.GetString(Resource.String.Settings);
            titleTextview.Visibility = ViewStates.Visible;

            #endregion

            LinearLayout observersButton = view.FindViewById<LinearLayout>(Resource.Id.privacy_show_observers);
            observersButton.Click += new EventHandler(observers_button_Click);

            m_BatterySwitch = view.FindViewById<Switch>(Resource.Id.switchBattery);
            m_RingerSwitch = view.FindViewById<Switch>(Resource.Id.switchRinger);
            m_StateColorSwitch = view.FindViewById<Switch>(Resource.Id.switchStateColor);

            #region Init Languages Spinner

            Spinner Spinner_Language = view.FindViewById<Spinner>(Resource.Id.languageSpinner);

            // Each entry of languages_array is a "name,value" string that the loop below splits in
            // two.
            ArrayAdapter adapter = ArrayAdapter.CreateFromResource(Android.App.Application.Context, Resource.Array.languages_array,
                Android.Resource.Layout.SimpleSpinnerItem);

            m_LanguagesNamesList.Clear();
            m_LanguagesValuesList.Clear();

            // An entry "Name,xx" adds "Name" to the names list and "xx" to the values list; an
            // entry without a comma throws IndexOutOfRangeException at index [1].
            for (int i = 0; i < adapter.Count; i++)
            {
                m_LanguagesNamesList.Add(adapter.GetItem(i).ToString().Split(',')[0]);
                m_LanguagesValuesList.Add(adapter.GetItem(i).ToString().Split(',')[1]);
            }

            // The closed spinner uses the value-only layout and the open list uses
            // settings_drop_down_item; both show only the display names.
            var dataAdapter = new ArrayAdapter<string>(Android.App.Application.Context, Resource.Layout.settings_drop_down_item_closed_value_only, Resource.Id.drop_down_item_value_textview, m_LanguagesNamesList);
            dataAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);

            Spinner_Language.Adapter = dataAdapter;
            // Selects the stored language by display name before the handler is attached; the
            // handler compares against the same position, so an event for the current language
            // does nothing.
            Spinner_Language.SetSelection(GetLanguagePosition(user.Language));

            Spinner_Language.ItemSelected += languageSpinner_ItemSelected;

            #endregion

            #region Init themes spinner

            Spinner themeSpinner = view.FindViewById<Spinner>(Resource.Id.themeSpinner);

            string currentThemeName = ThemesManager.GetCurrentThemeStringName(m_MainActivity);
            // Stays 0, the first theme, when the current theme name matches neither entry checked
            // below.
            m_CurrentlySelectedThemeIndex = 0;

            // Exactly two themes; the checks after each entry set the index of the one matching
            // the current theme name.
            m_ThemesNamesList = new string[2];
            m_ThemesNamesList[0] = m_MainActivity.GetString(Resource.String.theme_light_welvafen);
            if (currentThemeName.Equals(m_ThemesNamesList[0]))
            {
                m_CurrentlySelectedThemeIndex = 0;
            }

            m_ThemesNamesList[1] = m_MainActivity.GetString(Resource.String.theme_light_blue);
            if (currentThemeName.Equals(m_ThemesNamesList[1]))
            {
                m_CurrentlySelectedThemeIndex = 1;
            }

            var themeSpinnerDataAdapter = new ArrayAdapter<string>(Android.App.Application.Context, Resource.Layout.settings_drop_down_item_closed_value_only, Resource.Id.drop_down_item_value_textview, m_ThemesNamesList);
            themeSpinnerDataAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);

            themeSpinner.Adapter = themeSpinnerDataAdapter;
            themeSpinner.SetSelection(m_CurrentlySelectedThemeIndex);

            themeSpinner.ItemSelected += themeSpinner_ItemSelected;

            #endregion

            #region Init popup type spinner

            Spinner popupSpinner = view.FindViewById<Spinner>(Resource.Id.popupSpinner);

            // The stored type is used directly as the spinner position, so it has to be 0 or 1 to
            // fall within m_PopupTypesNamesList.
            int popupType = WelvaFenSharedPreferences.GetPopupType();

            m_PopupTypesNamesList = new string[2];
            m_PopupTypesNamesList[0] = m_MainActivity.GetString(Resource.String.popup_type_full);
            m_PopupTypesNamesList[1] = m_MainActivity.GetString(Resource.String.popup_type_small);

            var popupTypeSpinnerDataAdapter = new ArrayAdapter<string>(Android.App.Application.Context, Resource.Layout.settings_drop_down_item_closed_value_only, Resource.Id.drop_down_item_value_textview, m_PopupTypesNamesList);
            popupTypeSpinnerDataAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);

            popupSpinner.Adapter = popupTypeSpinnerDataAdapter;
            popupSpinner.SetSelection(popupType);

            // Unlike the language and theme handlers, this one does not compare with the stored
            // value, so any selection event saves the position and stops the popup service.
            popupSpinner.ItemSelected += popupTypeSpinner_ItemSelected;

            #endregion

            LinearLayout rlWholePage = view.FindViewById<LinearLayout>(Resource.Id.rlWholePage);
            // Hooking an empty handler makes the background layout clickable, so taps on it are
            // taken by this view.
            rlWholePage.Click += new EventHandler(rlWholePage_Click);

            LinearLayout privacyBatteryLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.privacyBatteryLinearLayout);
            // Tapping a row flips its switch, which raises the same CheckedChange handler as
            // tapping the switch itself.
            privacyBatteryLinearLayout.Click += new EventHandler(rlBattrey_Click);

            LinearLayout privacyColorLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.privacyColorLinearLayout);
            privacyColorLinearLayout.Click += new EventHandler(rlColor_Click);

            LinearLayout privacySoundLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.privacySoundLinearLayout);
            privacySoundLinearLayout.Click += new EventHandler(rlSound_Click);

            // Initial switch states are set before the CheckedChange handlers are attached below,
            // so filling them in sends nothing to the server.
            m_BatterySwitch.Checked = !user.IsBatteryIndicatorsHidden;
            m_RingerSwitch.Checked = !user.IsSoundIndicatorsHidden;
            m_StateColorSwitch.Checked = !user.IsStateColorHidden;

            TextView tvCriticalStateText = view.FindViewById<TextView>(Resource.Id.tvCriticalStateExplain);
            // A hidden critical state is shown as general availability, otherwise as specific
            // availability, matching the radio buttons in the critical-state dialog.
            tvCriticalStateText.Text = user.IsCriticalStateHidden ? (this.Resources.GetString(Resource.String.generalAvailability)) : (this.Resources.GetString(Resource.String.specificAvailability));

            m_BatterySwitch.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(switchBattery_CheckedChange);
            m_RingerSwitch.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(switchRinger_CheckedChange);
            m_StateColorSwitch.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(switchStateColor_CheckedChange);

            LinearLayout privacyCriticalStateLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.privacyCriticalStateLinearLayout);
            privacyCriticalStateLinearLayout.Click += new EventHandler(rlCriticalStateInd_Click);

            return view;
        }

        public override void OnPause()
        {
            base.OnPause();
            // Pops back stack entries down to and including the one named by this fragment's Java
            // class name, so leaving the screen takes settings off the back stack.
            m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);
        }

        #region Private methods

        /// <summary>
        /// Toggling the switch raises switchRinger_CheckedChange, which saves the preference.
        /// </summary>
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

        private void observers_button_Click(object sender, EventArgs e)
        {
            // The privacy list opens only with an internet connection; otherwise a dialog titled
            // with the no-connection string is shown.
            bool isConnectedToInternet = AndroidHelpers.IsConnectedToInternet(m_MainActivity);

            if (isConnectedToInternet == true)
            {
                Fragments.Other.PrivacyListFragment.StartFragment((MainActivity)Activity);
            }
            else
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
                LayoutInflater inflater = Activity.LayoutInflater;
                builder.SetTitle(Android.App.Application.Context.Resources.GetString(Resource.String.no_connection_dialog));
                View view = inflater.Inflate(Resource.Layout.settings_privacy_popup_availability_status, null);
                builder.Create();
                builder.Show();
            }
        }

        private void languageSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            int position = spinner.SelectedItemPosition;

            // Does nothing when the chosen position equals the stored language's position, for
            // example on the first selection event after the spinner is filled.
            if (position != GetLanguagePosition(user.Language))
            {
                user.Language = m_LanguagesNamesList[position];
                // The short code is set on the User type itself, not on the user instance.
                User.ShortLanguage = m_LanguagesValuesList[position];
                Analytics_Fragments_Settings.SettingActionTaken(AnalyticsWindowType.SettingsPage, AnalyticsActionType.ActionChangeLanguage);
                // Writes the modified user back so other screens read the new language.
                UserUtils.User = user;

                Java.Util.Locale myLocale = new Java.Util.Locale(m_LanguagesValuesList[position]);
                // Changes both the JVM default locale and the resource configuration so that
                // strings loaded after the restart use the new language.
                Java.Util.Locale.Default = myLocale;
                Android.Content.Res.Configuration config = Resources.Configuration;
                config.Locale = myLocale;
                Resources.UpdateConfiguration(config, Resources.DisplayMetrics);

                //Restart service popup when language changes
                m_MainActivity.StopService(new Intent(m_MainActivity, typeof(Service_Popup_OutgoingCall)));

                // Starting a new MainActivity and then finishing this one rebuilds every view with
                // the new locale.
                m_MainActivity.StartActivity(typeof(MainActivity));
                m_MainActivity.Finish();
            }
        }

        /// <summary>
        /// Linear search by display name that returns the first matching index. With names
        /// ["A","B"], "B" gives 1; an unknown or null language gives 0, so the first language is
        /// selected.
        /// </summary>
        private int GetLanguagePosition(string currentLang)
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

        private void themeSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            int position = spinner.SelectedItemPosition;

            // Guards against restarting when the spinner reports the theme that is already
            // applied.
            if (position != m_CurrentlySelectedThemeIndex)
            {
                string stringThemeName = m_ThemesNamesList[position];
                // The theme is stored by its display string, and the restart below applies it when
                // the new activity is created.
                ThemesManager.SetThemeByStringName(m_MainActivity, stringThemeName);

                //Restart the acitvity
                m_MainActivity.StartActivity(typeof(MainActivity));
                m_MainActivity.Finish();
            }
        }

        private void popupTypeSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            // 0 or 1, the two entries of m_PopupTypesNamesList.
            int position = spinner.SelectedItemPosition;

            //popup_type_full_val = 0, popup_type_small_val = 1;
            WelvaFenSharedPreferences.SetPopupType(position);

            //Restart service popup when popup type changes
            m_MainActivity.StopService(new Intent(m_MainActivity, typeof(Service_Popup_OutgoingCall)));
        }

        private void rlWholePage_Click(object sender, EventArgs e) { }

        #endregion

        #region Overrides

        public override void OnResume()
        {
            base.OnResume();
        }

        #endregion

        #region Back

        /// <summary>
        /// Rotates the back image from 180 to 360 degrees over 180 ms at linear speed. The fragment
        /// is not removed here but in AnimatorListener.OnAnimationEnd, so the removal waits until
        /// the animation finishes.
        /// </summary>
        protected void back_Click(object sender, EventArgs e)
        {
            Logger.i(TAG, "back_Click Started");

            Android.Animation.ITimeInterpolator InterpolatorObject = new Android.Views.Animations.LinearInterpolator();
            Android.Animation.AnimatorSet animation = new Android.Animation.AnimatorSet();

            List<Android.Animation.Animator> animationsList = new List<Android.Animation.Animator>();
            animationsList.Add(Android.Animation.ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180, 360));

            animation.PlayTogether(animationsList);
            animation.SetDuration(180);
            animation.SetInterpolator(InterpolatorObject);
            // The listener holds this fragment and calls CloseThisFragment when the animation
            // ends.
            animation.AddListener(new AnimatorListener(this));
            animation.Start();

            var prevFragment = FragmentManager.GetBackStackEntryAt(0);

            Logger.i(TAG, "back_Click Finished");
        }

        #region Close methods

        /// <summary>
        /// Removes this fragment through the activity's fragment manager. Any exception from the
        /// transaction is sent to the crash reporting client if one is configured and is not
        /// rethrown, so the back tap never crashes the screen.
        /// </summary>
        protected void CloseThisFragment()
        {
            try
            {
                FragmentTransaction fragmentTransaction = m_MainActivity.FragmentManager.BeginTransaction();
                fragmentTransaction.Remove(this);
                fragmentTransaction.Commit();
            }
            catch (Exception ex)
            {
                if (Mindscape.Raygun4Net.RaygunClient.Current != null)
                {
                    Mindscape.Raygun4Net.RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

        #endregion

        /// <summary>
        /// Adapts the Java animator listener interface. Only the end callback does work, so a
        /// cancelled animation leaves the fragment open.
        /// </summary>
        private class AnimatorListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
        {
            private SettingsFragment m_SettingsFragment;

            public AnimatorListener(SettingsFragment settingsFragment)
            {
                m_SettingsFragment = settingsFragment;
            }

            public void OnAnimationStart(Android.Animation.Animator animation) { }
            public void OnAnimationRepeat(Android.Animation.Animator animation) { }

            public void OnAnimationEnd(Android.Animation.Animator animation)
            {
                m_SettingsFragment.CloseThisFragment();
            }

            public void OnAnimationCancel(Android.Animation.Animator animation) { }
        }

        #endregion

        #region Switch Privacy Settings

        private async void switchBattery_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The server receives the hidden flag, the inverse of the switch state.
            BaseResponse response = await sal.UserPreferences.UpdateIsHideBatteryAndChargingAsync(Activity, !e.IsChecked);
            if (response.Status != BaseResponse.ResponseStatus.OK)
            {
                Toast.MakeText(Android.App.Application.Context, Android.App.Application.Context.Resources.GetString(Resource.String.PrefNotSaved), ToastLength.Short).Show();
            }
            else
            {
                // The local user changes only after the server accepted the change; the toast text
                // is chosen from the new state.
                user.IsBatteryIndicatorsHidden = !e.IsChecked;
                Analytics_Fragments_Settings.Preferences(AnalyticsSettingsActionType.BatteryPref, user.IsBatteryIndicatorsHidden);
                UserUtils.User = user;
                string toastString = e.IsChecked ? Android.App.Application.Context.Resources.GetString(Resource.String.PrefSavedBatteryNotHidden) : Android.App.Application.Context.Resources.GetString(Resource.String.PrefSavedBatteryHidden);
                Toast.MakeText(Android.App.Application.Context, toastString, ToastLength.Short).Show();
            }

            // Runs after either branch and sends the full state built from UserUtils.User, which
            // holds the new flag only if the preference call succeeded.
            await sal.States.UpdateFullStateAsync(Activity, UserUtils.User.GetStateByBitsRequest(Activity));
        }

        private async void switchRinger_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Same flow as the battery handler, for the ringer mode flag.
            BaseResponse response = await sal.UserPreferences.UpdateIsHideRingerModeAsync(Activity, !e.IsChecked);
            if (response.Status != BaseResponse.ResponseStatus.OK)
            {
                Toast.MakeText(Android.App.Application.Context, Android.App.Application.Context.Resources.GetString(Resource.String.PrefNotSaved), ToastLength.Short).Show();
            }
            else
            {
                user.IsSoundIndicatorsHidden = !e.IsChecked;
                Analytics_Fragments_Settings.Preferences(AnalyticsSettingsActionType.SoundPref, user.IsSoundIndicatorsHidden);
                UserUtils.User = user;
                string toastString = e.IsChecked ? Android.App.Application.Context.Resources.GetString(Resource.String.PrefSavedRingerNotHidden) : Android.App.Application.Context.Resources.GetString(Resource.String.PrefSavedRingerHidden);
                Toast.MakeText(Android.App.Application.Context, toastString, ToastLength.Short).Show();
            }

            // Runs after success or failure, as in the battery handler.
            await sal.States.UpdateFullStateAsync(Activity, UserUtils.User.GetStateByBitsRequest(Activity));
        }

        private async void switchStateColor_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            BaseResponse response = await sal.UserPreferences.UpdateIsHideManualAvailabilityAsync(Activity, !e.IsChecked);
            if (response.Status != BaseResponse.ResponseStatus.OK)
            {
                Toast.MakeText(Android.App.Application.Context, Android.App.Application.Context.Resources.GetString(Resource.String.PrefNotSaved), ToastLength.Short).Show();
                // Unlike the battery and ringer handlers, a failed save returns here and skips the
                // full state update.
                return;
            }
            else
            {
                // Stored inverted: an unchecked switch means the state color is hidden.
                user.IsStateColorHidden = !e.IsChecked;
                Analytics_Fragments_Settings.Preferences(AnalyticsSettingsActionType.StateColorPref, user.IsStateColorHidden);
                UserUtils.User = user;
                string toastString = e.IsChecked ? Android.App.Application.Context.Resources.GetString(Resource.String.PrefSavedAvailabilityNotHidden) : Android.App.Application.Context.Resources.GetString(Resource.String.PrefSavedAvailabilityHidden);
                Toast.MakeText(Android.App.Application.Context, toastString, ToastLength.Short).Show();
            }

            await sal.States.UpdateFullStateAsync(Activity, UserUtils.User.GetStateByBitsRequest(Activity));
        }

        #endregion

        #region Critical state indication

        /// <summary>
        /// Opens a dialog whose radio group starts on general when the critical state is hidden and
        /// on specific otherwise.
        /// </summary>
        private void rlCriticalStateInd_Click(object sender, EventArgs e)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            LayoutInflater inflater = Activity.LayoutInflater;
            // The button lambdas capture this variable; it is assigned by builder.Create() before
            // Show, so it is set by the time either button can be clicked.
            AlertDialog alertDialog = null;

            View v = inflater.Inflate(Resource.Layout.settings_privacy_popup_availability_status, null);
            var availabilityRadioGroup = v.FindViewById<RadioGroup>(Resource.Id.availabilityRadioGroup);
            if (user.IsCriticalStateHidden)
            {
                availabilityRadioGroup.Check(Resource.Id.generalButton);
            }
            else
            {
                availabilityRadioGroup.Check(Resource.Id.specificButton);
            }

            TextView cancelButton = v.FindViewById<TextView>(Resource.Id.cancelButton);
            // Cancel closes the dialog and leaves user.IsCriticalStateHidden as it was.
            cancelButton.Click += (param0, param1) => { alertDialog.Dismiss(); };
            TextView okButton = v.FindViewById<TextView>(Resource.Id.okButton);
            okButton.Click += (param0, param1) => { SaveAvailabilityStatus(availabilityRadioGroup, alertDialog); };

            builder.SetView(v);
            alertDialog = builder.Create();
            alertDialog.Show();
        }

        /// <summary>
        /// Maps the checked radio button to the flag: specific sets it false and general sets it
        /// true; with neither checked the flag keeps its value.
        /// </summary>
        private async void SaveAvailabilityStatus(RadioGroup availabilityRadioGroup, AlertDialog alertDialog)
        {
            int checkedRadioButtonId = availabilityRadioGroup.CheckedRadioButtonId;

            if (checkedRadioButtonId == Resource.Id.specificButton)
            {
                user.IsCriticalStateHidden = false;
            }
            else if (checkedRadioButtonId == Resource.Id.generalButton)
            {
                user.IsCriticalStateHidden = true;
            }

            // The dialog closes before the server call, so the user does not wait on the network
            // with it open.
            alertDialog.Dismiss();

            // The full state is built from UserUtils.User after the user object's flag has been
            // changed above.
            var response = await sal.States.UpdateFullStateAsync(Activity, UserUtils.User.GetStateByBitsRequest(Activity));
            var status = response.Status;
        }

        #endregion

        #region Time zone

        /// <summary>
        /// Changes only local state and analytics; the new flag reaches the server through the full
        /// state update rather than a separate preference call.
        /// </summary>
        private async void switchTimeZone_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Stored inverted like the other privacy flags: unchecked means the time zone is
            // hidden.
            user.IsTimeZoneHidden = !e.IsChecked;
            Analytics_Fragments_Settings.Preferences(AnalyticsSettingsActionType.TimeZone, user.IsTimeZoneHidden);
            UserUtils.User = user;

            await sal.States.UpdateFullStateAsync(Activity, UserUtils.User.GetStateByBitsRequest(Activity));
        }
        
        #endregion
    }
}
