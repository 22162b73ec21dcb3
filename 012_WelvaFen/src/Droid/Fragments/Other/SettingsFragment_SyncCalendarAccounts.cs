/*
 * Lets the user choose which calendar accounts sync and set four calendar display options.
 * OnCreateView fills a summary line from GetSyncingCalendars and binds four two-item spinners to
 * values kept in WelvaFenSharedPreferences; each spinner writes its new position straight back.
 * Tapping the summary opens an account dialog. Its Done button turns the entries flagged as synced
 * into calendar IDs, using -1 for no sync and -2 for all accounts, and passes them to
 * CalendarLogics. Any dismissal of the dialog refreshes the summary. The back arrow's rotation
 * removes the fragment, and pausing dismisses the dialog and pops the fragment's back-stack entry.
 */
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views.Animations;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Text;
using WelvaFen.Adapters.Settings;
using WelvaFen.Helpers;
using WelvaFen.Logics.Calendar;
using WelvaFen.UI;

namespace WelvaFen.Fragments.Other
{
    class SettingsFragment_SyncCalendarAccounts : Android.App.Fragment
    {
        private const string TAG = "SettingsFragment_SyncCalendarAccounts";
        private MainActivity m_MainActivity;
        private ImageView m_BackImageView;
        private LayoutInflater m_LayoutInflater;
        private Dialog m_SelectAccountsDialog;
        private TextView m_ChooseCalendarSelectTextView;
        /// <summary>
        /// Replaced by the dialog adapter's constructor through an out argument each time the
        /// dialog opens. The Done handler reads the isSyncedAccount flags from it and indexes
        /// entries 0 and 1, so it must hold at least two entries by then.
        /// </summary>
        private List<CalendarAccountModel> m_AllCalendarAccounts = new List<CalendarAccountModel>();
        /// <summary>
        /// Used when no activity is passed. It takes the activity from the static context in
        /// GlobalLogics, so that context must already be set.
        /// </summary>
        public SettingsFragment_SyncCalendarAccounts()
        {
            Logger.i(TAG, "C'tor 1 Started");
            m_MainActivity = (MainActivity)Logics.GlobalLogics.s_MainActivityContext;
             Logger.i(TAG, "C'tor 1 Finished");
        }
        public SettingsFragment_SyncCalendarAccounts(MainActivity mainActivity)
        {
            Logger.i(TAG, "C'tor 2 Started");
            m_MainActivity = mainActivity;
            Logger.i(TAG, "C'tor 2 Finished");
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            m_LayoutInflater = inflater;
            View view = inflater.Inflate(Resource.Layout.settings_calendar_sync_events, container, false);

            // ***** Setup Left Bar *****
            m_BackImageView = view.FindViewById<ImageView>(Resource.Id.leftTitleOperationImageView);
            if (m_BackImageView != null)
                m_BackImageView.Click += back_Click;

            var contactsTitleTextView = view.FindViewById<TextView>(Resource.Id.leftTitlePartTextView);
            contactsTitleTextView.Text = Resources.GetString(Resource.String.sync_calendar_events_to_state2);
            contactsTitleTextView.Visibility = ViewStates.Visible;
            // ****************************
            view.FindViewById<LinearLayout>(Resource.Id.rlWholePage).Click += this.rlWholePage_Click;

            m_ChooseCalendarSelectTextView = view.FindViewById<TextView>(Resource.Id.chooseCalendarSelect);
            // Summary text computed from the stored setting at view creation; the dialog's dismiss
            // handler recomputes it later.
            m_ChooseCalendarSelectTextView.Text = GetSyncingCalendars();
            m_ChooseCalendarSelectTextView.Click += chooseCalendarSelect_Click;

            //TextToDisplay Spinner
            var textToDisplaySpinner = view.FindViewById<Spinner>(Resource.Id.textToDisplaySpinner);
            // Each spinner stores its selected position, not its text, so the order of the two
            // entries defines the stored value. Here 0 means the event only and 1 means the event
            // with its title.
            var textToDisplayValues = new String[2];
            textToDisplayValues[0] = m_MainActivity.GetString(Resource.String.only_calendar_event);
            textToDisplayValues[1] = m_MainActivity.GetString(Resource.String.calendar_event_and_title);
            ArrayAdapter<String> textToDisplayAdapter = new ArrayAdapter<String>(
                        Android.App.Application.Context, Resource.Layout.settings_calendar_text, Resource.Id.drop_down_item_value_textview, textToDisplayValues);
            textToDisplayAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);
            textToDisplaySpinner.Adapter = textToDisplayAdapter;
            // Restores the position saved earlier by textToDisplaySpinner_ItemSelected.
            int textToDisplayOption = SharedPreferences.WelvaFenSharedPreferences.GetCalendarTextToDisplay();
            textToDisplaySpinner.SetSelection(textToDisplayOption);
            textToDisplaySpinner.ItemSelected += textToDisplaySpinner_ItemSelected;
            //------------

            //AvailabilityToDisplay Spinner
            var availabilityToDisplaySpinner = view.FindViewById<Spinner>(Resource.Id.availabilityToDisplaySpinner);
            var availabilityToDisplayValues = new String[2];
            string showRed = m_MainActivity.GetString(Resource.String.show_red_availability);
            string busyString = m_MainActivity.GetString(Resource.String.Busy);
            // Each availability entry is a format string filled with a localized word: Busy for
            // the red option at position 0, Message for the orange option at position 1.
            string redString = string.Format(showRed, busyString);
            string showOrange = m_MainActivity.GetString(Resource.String.show_orange_availability);
            string message = m_MainActivity.GetString(Resource.String.Message);
            string orangeString = string.Format(showOrange, message);
            availabilityToDisplayValues[0] = redString;
            availabilityToDisplayValues[1] = orangeString;
            ArrayAdapter<String> availabilityToDisplayAdapter = new ArrayAdapter<String>(
                        Android.App.Application.Context, Resource.Layout.settings_calendar_availability, Resource.Id.drop_down_item_value_textview, availabilityToDisplayValues);
            availabilityToDisplayAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);
            availabilityToDisplaySpinner.Adapter = availabilityToDisplayAdapter;
            int availabilityToDisplayOption = SharedPreferences.WelvaFenSharedPreferences.GetCalendarAvailabilityToDisplay();
            availabilityToDisplaySpinner.SetSelection(availabilityToDisplayOption);
            availabilityToDisplaySpinner.ItemSelected += availabilityToDisplaySpinner_ItemSelected;
            //------------

            //ShowEventsNotConfirmed Spinner
            var eventsNotConfirmedSpinner = view.FindViewById<Spinner>(Resource.Id.eventsNotConfirmedSpinner);
            var eventsNotConfirmedValues = new String[2];
            // Position 0 is yes and 1 is no, here and in the next spinner, so a stored 0 means
            // yes.
            eventsNotConfirmedValues[0] = m_MainActivity.GetString(Resource.String.yes);
            eventsNotConfirmedValues[1] = m_MainActivity.GetString(Resource.String.no);
            ArrayAdapter<String> eventsNotConfirmedAdapter = new ArrayAdapter<String>(
                        Android.App.Application.Context, Resource.Layout.settings_calendar_not_confirmed, Resource.Id.drop_down_item_value_textview, eventsNotConfirmedValues);
            eventsNotConfirmedAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);
            eventsNotConfirmedSpinner.Adapter = eventsNotConfirmedAdapter;
            int eventsNotConfirmedOption = SharedPreferences.WelvaFenSharedPreferences.GetCalendarShowEventsNotConfirmed();
            eventsNotConfirmedSpinner.SetSelection(eventsNotConfirmedOption);
            eventsNotConfirmedSpinner.ItemSelected += eventsNotConfirmedSpinner_ItemSelected;
            //------------

            //ShowEventsThatIAmFree Spinner
            var eventsThatIAmFreeSpinner = view.FindViewById<Spinner>(Resource.Id.eventsThatIAmFreeSpinner);
            var eventsThatIAmFreeValues = new String[2];
            eventsThatIAmFreeValues[0] = m_MainActivity.GetString(Resource.String.yes);
            eventsThatIAmFreeValues[1] = m_MainActivity.GetString(Resource.String.no);
            ArrayAdapter<String> eventsThatIAmFreeAdapter = new ArrayAdapter<String>(
                        Android.App.Application.Context, Resource.Layout.settings_calendar_free, Resource.Id.drop_down_item_value_textview, eventsThatIAmFreeValues);
            eventsThatIAmFreeAdapter.SetDropDownViewResource(Resource.Layout.settings_drop_down_item);
            eventsThatIAmFreeSpinner.Adapter = eventsThatIAmFreeAdapter;
            int eventsThatIAmFreeOption = SharedPreferences.WelvaFenSharedPreferences.GetCalendarShowEventsThatIAmFree();
            eventsThatIAmFreeSpinner.SetSelection(eventsThatIAmFreeOption);
            eventsThatIAmFreeSpinner.ItemSelected += eventsThatIAmFreeSpinner_ItemSelected;
            //------------

            Analytics.Analytics_Fragments_Base.Track_Page(Analytics.AnalyticsWindowType.SETTINGS_SYNC_WITH_CALENDAR);
            Analytics.Analytics_Fragments_Navigation.InsideNavigation(Analytics.AnalyticsWindowType.SETTINGS_SYNC_WITH_CALENDAR);

            return view;
        }
        /// <summary>
        /// Turns the stored comma-separated ID string into summary text. An empty string or exactly
        /// "-1" means no sync. Exactly "-2" means all accounts and shows the total number of
        /// calendar accounts. Any other string counts its nonzero IDs. Example: "3,7,0" with 5
        /// accounts gives number_of_accounts formatted with 2 and 5. Every piece must parse as an
        /// integer, or Int32.Parse throws.
        /// </summary>
        private string GetSyncingCalendars()
        {
            Java.Util.ArrayList syncinCalendarList = new Java.Util.ArrayList();
            string calendars = SharedPreferences.WelvaFenSharedPreferences.GetSyncingCalendars();
            string syncingCalendarsCountString = AndroidCalendar.CountAllCalendarAccounts().ToString();

            if (TextUtils.IsEmpty(calendars))
            {
                syncinCalendarList.Add(-1);
                return m_MainActivity.GetString(Resource.String.calendar_no_sync);
            }
            // Zero entries are skipped, so padding zeros in the stored string are not counted as
            // calendars.
            foreach (string str in calendars.Split(new[] { ',' }))
            {
                int calendarInt = Int32.Parse(str);
                if (calendarInt != 0)
                    syncinCalendarList.Add(calendarInt);
            }
            if (calendars == (-2).ToString())
            {
                return string.Format(m_MainActivity.GetString(Resource.String.all_accounts), syncingCalendarsCountString);
            }
            else if (calendars == (-1).ToString())
            {
                return m_MainActivity.GetString(Resource.String.calendar_no_sync);
            }
            else
            {
                // Only the length of this array is used; it equals the number of nonzero IDs
                // collected above.
                int[] syncinCalendarArray = new int[syncinCalendarList.Size()];
                return string.Format(m_MainActivity.GetString(Resource.String.number_of_accounts), syncinCalendarArray.Length.ToString(), syncingCalendarsCountString);
            }
        }
        /// <summary>
        /// Dismisses an open account dialog before leaving, which also runs its summary refresh. It
        /// then pops the entry named after the class, together with anything added after it, if
        /// such an entry exists.
        /// </summary>
        public override void OnPause()
        {
            Logger.i(TAG, "OnPause Started");
            base.OnPause();

            // *** Stop this activity ****
            if (m_SelectAccountsDialog != null && m_SelectAccountsDialog.IsShowing)
            {
                m_SelectAccountsDialog.Dismiss();
            }
            m_MainActivity.FragmentManager.PopBackStack(this.Class.Name, PopBackStackFlags.Inclusive);
            // ***************************
            Logger.i(TAG, "OnPause Finished");
        }

        /// <summary>
        /// Builds a new dialog on each tap. The adapter constructor replaces m_AllCalendarAccounts
        /// through its out parameter, which ties the Done handler to this dialog's list. The
        /// dismiss handler is attached after Show and runs on any later dismissal, whether from
        /// Done, Cancel or OnPause, to refresh the summary.
        /// </summary>
        void chooseCalendarSelect_Click(object sender, EventArgs e)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(m_MainActivity);
            View accountsDialogView = m_MainActivity.LayoutInflater.Inflate(Resource.Layout.settings_calendar_accounts_list_dialog, null);
            builder.SetView(accountsDialogView);

            SettingsFragment_SyncCalendarAccountsListAdapter AccountsListAdapter = new SettingsFragment_SyncCalendarAccountsListAdapter(m_MainActivity, out m_AllCalendarAccounts);

            ListView calendarAccountsList = accountsDialogView.FindViewById<ListView>(Resource.Id.accounts_list);
            calendarAccountsList.Adapter = AccountsListAdapter;

            LinearLayout chooseCalendarsDialog_DoneButton = accountsDialogView.FindViewById<LinearLayout>(Resource.Id.done_button_linear_layout);
            chooseCalendarsDialog_DoneButton.Click += chooseCalendarsDialog_DoneButtonClick;

            LinearLayout chooseCalendarsDialog_CancelButton = accountsDialogView.FindViewById<LinearLayout>(Resource.Id.cancel_button_linear_layout);
            chooseCalendarsDialog_CancelButton.Click += chooseCalendarsDialog_CancelButtonClick;
            
            m_SelectAccountsDialog = builder.Create();
            m_SelectAccountsDialog.Show();

            m_SelectAccountsDialog.DismissEvent += delegate( object v, EventArgs i)
            {
                m_ChooseCalendarSelectTextView.Text = GetSyncingCalendars();
            };
        }

        private void chooseCalendarsDialog_DoneButtonClick(object sender, EventArgs e)
        {
            if (m_SelectAccountsDialog != null)
                m_SelectAccountsDialog.Dismiss();

            // The first two entries act as the no-sync and all-accounts choices. If entry 0 is
            // flagged the result is {-1}; otherwise, if entry 1 is flagged, it is {-2}. These
            // match the strings GetSyncingCalendars checks, and entry 0 wins when both are
            // flagged.
            int[] calendarIds = null;
            if (m_AllCalendarAccounts[0].isSyncedAccount)
            {
                calendarIds = new[] { -1 };
            }
            else if (m_AllCalendarAccounts[1].isSyncedAccount)
            {
                calendarIds = new[] { -2 };
            }
            else
            {
                // Otherwise the synced IDs are packed at the front of an array as long as the
                // whole list, leaving zeros after them. Example: five entries with only IDs 3 and
                // 7 flagged give {3, 7, 0, 0, 0}.
                int i = 0;
                calendarIds = new int[m_AllCalendarAccounts.Count];
                foreach (CalendarAccountModel calendarAccount in m_AllCalendarAccounts)
                {
                    if (calendarAccount.isSyncedAccount == false) continue;
                    calendarIds[i] = calendarAccount.calendarID;
                    i++;
                }
            }
            // An empty array falls back to {-1}, the no-sync value.
            if (calendarIds.IsNullOrEmpty())
            {
                calendarIds = new[] { -1 };
            }
            // Saves the choice. The summary text is refreshed by the dialog's dismiss handler, not
            // here.
            CalendarLogics.SetSyncingCalendars(m_MainActivity, calendarIds, null);
        }

        /// <summary>
        /// Closes the dialog without saving. The dismiss handler still recomputes the summary, from
        /// the unchanged stored value.
        /// </summary>
        private void chooseCalendarsDialog_CancelButtonClick(object sender, EventArgs e)
        {
            if (m_SelectAccountsDialog != null)
                m_SelectAccountsDialog.Dismiss();
        }

        /// <summary>
        /// Saves the new position at once; this screen has no separate save step. The three
        /// handlers below work the same way.
        /// </summary>
        private void textToDisplaySpinner_ItemSelected(object sender, Spinner.ItemSelectedEventArgs e)
        {
            SharedPreferences.WelvaFenSharedPreferences.SetCalendarTextToDisplay(((Spinner)sender).SelectedItemPosition);
        }

        private void availabilityToDisplaySpinner_ItemSelected(object sender, Spinner.ItemSelectedEventArgs e)
        {
            SharedPreferences.WelvaFenSharedPreferences.SetCalendarAvailabilityToDisplay(((Spinner)sender).SelectedItemPosition);
        }

        private void eventsNotConfirmedSpinner_ItemSelected(object sender, Spinner.ItemSelectedEventArgs e)
        {
            SharedPreferences.WelvaFenSharedPreferences.SetCalendarShowEventsNotConfirmed(((Spinner)sender).SelectedItemPosition);
        }

        private void eventsThatIAmFreeSpinner_ItemSelected(object sender, Spinner.ItemSelectedEventArgs e)
        {
            SharedPreferences.WelvaFenSharedPreferences.SetCalendarShowEventsThatIAmFree(((Spinner)sender).SelectedItemPosition);
        }


        /// <summary>
        /// Subscribing makes the root layout clickable, so taps on empty parts of the page are
        /// consumed here.
        /// </summary>
        private void rlWholePage_Click(object sender, EventArgs e)
        {
        }

        protected void back_Click(object sender, EventArgs e)
        {
            // ***** Back button animation *****
            Logger.i(TAG, "back_Click Started");

            // Turns the back arrow from 180 to 360 degrees in 180 ms at constant speed. The
            // listener closes the fragment when the animation ends.
            ITimeInterpolator it = new LinearInterpolator();
            AnimatorSet animation = new AnimatorSet();
            animation.PlayTogether(
                ObjectAnimator.OfFloat(m_BackImageView, "rotation", 180f, 360f)
                );
            animation.SetDuration(180);
            animation.SetInterpolator(it);
            animation.AddListener(new AnimatorListener(this));
            animation.Start();
            // **********************************

            Logger.i(TAG, "back_Click Finished");
        }
        /// <summary>
        /// Removes only this fragment, without popping a back-stack entry; errors are sent to
        /// Raygun.
        /// </summary>
        public void CloseThisFragment()
        {
            try
            {
                FragmentTransaction ft = m_MainActivity.FragmentManager.BeginTransaction();
                ft.Remove(this);
                ft.Commit();
            }
            catch (Exception exc)
            {
            	Raygun.SendHandledException(exc);
            }
        }
        /// <summary>
        /// Bridges the Java animator callbacks to CloseThisFragment; it derives from
        /// Java.Lang.Object so Android can call it.
        /// </summary>
        private class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            private SettingsFragment_SyncCalendarAccounts m_SettingsFragment_Calendar;
            public AnimatorListener(SettingsFragment_SyncCalendarAccounts settingsFragment_Calendar) 
            {
                m_SettingsFragment_Calendar = settingsFragment_Calendar;
            }
            public void OnAnimationStart(Animator animation)
            {
            }
            public void OnAnimationRepeat(Animator animation)
            {
            }
            public void OnAnimationEnd(Animator animation)
            {
               // ***** Close the fragment *****
                m_SettingsFragment_Calendar.CloseThisFragment();
                // ******************************
            }
            public void OnAnimationCancel(Animator animation)
            {
            }
        }
    }
}
