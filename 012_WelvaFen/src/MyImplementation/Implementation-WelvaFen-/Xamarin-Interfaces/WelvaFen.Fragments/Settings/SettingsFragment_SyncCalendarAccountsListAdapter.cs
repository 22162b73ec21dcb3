/*
 * Backs a settings list where the user picks which calendar accounts to sync. The constructor
 * builds one list: a "no sync" row at index 0 (ID -1), an "all" row at index 1 (ID -2), then the
 * accounts from CalendarLogics. It hands that same list back through the out parameter, so the
 * caller sees every flag the switches change. GetView binds each row and stores its position in
 * the switch Tag. The check handler reads that Tag and uses the fixed indexes 0 and 1 to keep the
 * special rows consistent, then redraws the list.
 */
using System;
using WelvaFen.UI;
using Android.Widget;
using Android.Views;
using Android.Content;
using System.Collections.Generic;
using WelvaFen.Logics.Calendar;
using Android.Database;
using System.Text;
using Android.Provider;
using Android.Graphics;
using Android.Text;
using Java.Lang;
using Android.Net;
using Android.Content.PM;
using WelvaFen.EditServer;
using Android.App;
using Android.Preferences;
using WelvaFen.Helpers;

namespace WelvaFen.Fragments.Other
{
    public class SettingsFragment_SyncCalendarAccountsListAdapter: BaseAdapter
    {
        #region Tag

        private const string TAG = "SettingsFragment_SyncCalendarAccountsListAdapter";

        #endregion

        #region Class Members

        private List<CalendarAccountModel> m_Accounts;
        private MainActivity m_MainActivity;
       
        #endregion
        
        #region C'tor
        public SettingsFragment_SyncCalendarAccountsListAdapter(MainActivity mainActivity,out List<CalendarAccountModel> calendarAccountModelsList)
        {
            Logger.i(TAG, "C'tor Started");
            calendarAccountModelsList = new List<CalendarAccountModel>();

            // The special rows use negative IDs so they cannot collide with real calendar IDs, and
            // GetItemId reports these IDs.
            CalendarAccountModel calendar_account_all_row = new CalendarAccountModel()
            {
                displayName = mainActivity.Resources.GetString(Resource.String.all),
                calendarID = -2,
                isSpecialItem = true
            };
            CalendarAccountModel calendar_account_no_sync_row = new CalendarAccountModel()
            {
                displayName = mainActivity.Resources.GetString(Resource.String.calendar_no_sync),
                calendarID = -1,
                isSpecialItem = true
            };

            CalendarLogics.AllAccountsHolder allAccountsHolder = CalendarLogics.GetAllCalendarsAccounts();
           
             
            // With no accounts, the special rows are not added either, so Count is 0 and the list
            // shows nothing.
            if (allAccountsHolder.allCalendarAccounts ==null || allAccountsHolder.allCalendarAccounts.Count == 0)
            {
                calendarAccountModelsList.Clear();
            }
            else
            {
                List<CalendarAccountModel> calendarAccountsList = allAccountsHolder.allCalendarAccounts;
                
                // The "no sync" row keeps its default unchecked state here.
                if (allAccountsHolder.isSyncAllAccountsChecked)//הכל כבר יש סנכרון
                {
                    calendar_account_all_row.isSyncedAccount = true;
                    foreach (CalendarAccountModel account in calendarAccountsList)
                    {
                        account.isSyncedAccount = true;
                    }
                }
                else//אין סנכרון
                {
                    // "No sync" is pre-checked only when no account is already flagged as synced.
                    bool isAtLeastOneCalendarSyncRowSelected = false;
                    for (int i = 0; i < calendarAccountsList.Count; i++)
                    {
                        if (calendarAccountsList[i].isSyncedAccount)
                        {
                            isAtLeastOneCalendarSyncRowSelected = true;
                            break;
                        }
                    }
                    if (!isAtLeastOneCalendarSyncRowSelected)
                    {
                        calendar_account_no_sync_row.isSyncedAccount = true;
                    }

                }
                

                // The order matters: accountCheckBox_CheckedChange treats index 0 as "no sync" and
                // index 1 as "all".
                calendarAccountModelsList.Clear();
                calendarAccountModelsList.Add(calendar_account_no_sync_row);
                calendarAccountModelsList.Add(calendar_account_all_row);
                calendarAccountModelsList.AddRange(calendarAccountsList);
            }
            m_MainActivity = mainActivity;
            // m_Accounts and the caller's out list are the same object, so changes made in the
            // handler reach the caller without a callback.
            m_Accounts = calendarAccountModelsList;
            NotifyDataSetChanged();
            Logger.i(TAG, "C'tor Finished");
        }
        
        #endregion
        
        #region Properties

        public override int Count
        {
            get
            {
                return m_Accounts.Count;
            }
        }

        #endregion

        #region Overrides
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return m_Accounts[position].calendarID; 
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row still holds the previous item's texts, visibility and switch state,
            // so each of them is reassigned below.
            View row = convertView ?? m_MainActivity.LayoutInflater.Inflate(Resource.Layout.settings_calendar_accounts_list_row, parent, false);


            Switch accountSwitch = row.FindViewById<Switch>(Resource.Id.accountSwitch);
            LinearLayout calendar_account_all_row = row.FindViewById<LinearLayout>(Resource.Id.calendar_account_all_row);
            TextView accountDescription = row.FindViewById<TextView>(Resource.Id.accountDescription);
            TextView accountName = row.FindViewById<TextView>(Resource.Id.accountName);
            TextView specialWord = row.FindViewById<TextView>(Resource.Id.specialWord);

            CalendarAccountModel account = m_Accounts[position];
            accountDescription.Text = account.displayName;           
            if (!TextUtils.IsEmpty(account.calendarName))
            {
                accountName.Text = account.calendarName;
            }
            specialWord.Text = account.displayName;
      
            // Special rows show only the single specialWord label. Normal rows show the name and
            // description instead.
            if (account.isSpecialItem)
            {
                specialWord.Visibility = ViewStates.Visible;
                accountName.Visibility = ViewStates.Gone;
                accountDescription.Visibility = ViewStates.Gone;
            }
            else
            {
                specialWord.Visibility = ViewStates.Gone;
                accountName.Visibility = ViewStates.Visible;
                accountDescription.Visibility = ViewStates.Visible;
            }
            View accountColor = row.FindViewById<View>(Resource.Id.accountColor);
            int color = account.calendarColor;
            // The int is treated as a packed ARGB value.
            Color c = new Color(color);
            accountColor.SetBackgroundColor(c);
            if (account.isSyncedAccount)
            {
                // The handlers are detached before Checked is assigned, so a programmatic change
                // does not run the check logic or change the models. Removing first also stops
                // handlers from stacking up on a recycled row each time it is bound.
                calendar_account_all_row.Click -= calendar_account_all_row_Click;
                accountSwitch.CheckedChange -= accountCheckBox_CheckedChange;
                accountSwitch.Checked = true;
            }
            else
            {
                calendar_account_all_row.Click -= calendar_account_all_row_Click;
                accountSwitch.CheckedChange -= accountCheckBox_CheckedChange;
                accountSwitch.Checked = false;
            }

            // The handler reads this position back through Tag.ToString and Int32.Parse.
            accountSwitch.Tag = position;
            // Reattached after the state is set, so only user changes reach the handlers.
            calendar_account_all_row.Click += calendar_account_all_row_Click;
            accountSwitch.CheckedChange += accountCheckBox_CheckedChange;
            
            return row;
        }

        /// <summary>
        /// Tapping anywhere on the row flips the switch, which then raises CheckedChange and
        /// follows the same path as a direct toggle.
        /// </summary>
        void calendar_account_all_row_Click(object sender, EventArgs e)
        {
            Switch accountSwitch = ((LinearLayout)sender).FindViewById<Switch>(Resource.Id.accountSwitch);
            accountSwitch.Checked = !accountSwitch.Checked;
        }
        
        bool isAutomaticCheckChange = false;
        
        void accountCheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (!isAutomaticCheckChange)
            {

                int position = Int32.Parse(((Switch)sender).Tag.ToString());
                isAutomaticCheckChange = position < 0;
                if (position == 0)//pressed on "NO SYNC"
                {
                    foreach (CalendarAccountModel account in m_Accounts)
                    {
                        account.isSyncedAccount = false;
                    }

                }
                else if (position == 1)//pressed on "SYNC ALL"
                {
                    foreach (CalendarAccountModel account in m_Accounts)
                    {
                        account.isSyncedAccount = true;
                    }
                    m_Accounts[0].isSyncedAccount = false;
                }
                else//pressed a specific account
                {
                    // Choosing a single account clears both special rows and leaves the other
                    // accounts' flags as they are.
                    m_Accounts[0].isSyncedAccount = false;//uncheck "NO SYNC"
                    m_Accounts[1].isSyncedAccount = false;//downCheck "SYNC ALL"
                }
                // The tapped row takes the switch's new state last, so this overrides whatever the
                // branch above set for that row.
                m_Accounts[position].isSyncedAccount = e.IsChecked;

                // The redraw sets the switches while their handlers are detached, so it does not
                // trigger this method again.
                NotifyDataSetChanged();
            }
        }
        
        #endregion
    }
}
