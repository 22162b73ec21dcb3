/*
 * Shows the upgrade loading screen and runs the same upgrade steps as WaitForAppliactionUpdate
 * without any condition: create the database tables, read recent call numbers and the user's
 * profile, and sync contacts. Unlike that activity, it neither checks nor saves the version code,
 * and OnCreate does not leave the screen. Any exception is logged and reported as handled.
 */
using Android.App;
using WelvaFen.Helpers;
using WelvaFen.PhoneState;
using WelvaFen.Logics;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.MyProfile;
using WelvaFen.UI;
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace WelvaFen.UI
{
    [Activity(Label = "WaitForAppliactionUpdateCompletion")]
    public class WaitForAppliactionUpdateCompletion : Activity
    {
        private const string TAG = "WaitForAppliactionUpdateCompletion";

        protected override void OnCreate(Bundle bundle)
        {
            Logger.i(TAG, "OnCreate Started");
            base.OnCreate(bundle);
            ThemesManager.ApplyTheme(this);
            try
            {
                SetContentView(Resource.Layout.main_activity_loading);
                FindViewById<LinearLayout>(Resource.Id.loadingContactsLinearLayout).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.loadingContactsTextView).Text = GetString(Resource.String.we_are_upgrading_please_wait);
                ApplicationLogics.CreateDBTables();
                List<string> latestCallsNumber = CommuncationsWithContactsLogics_Calls.GetLatestPhoneCalls_Numbers(this);
                MyProfileModel myData = MyProfileLogics.GetMyProfileProperties();
                string myPhoneNumber = myData.MyPhoneNumber;
                string myRegion = myData.MyRegion;

                // The sync runs synchronously inside OnCreate, so OnCreate does not finish until
                // it returns.
                SyncContactsResults syncContactsResults = ContactsLogics_SyncProcess.SyncContacts(this, myPhoneNumber, myRegion, latestCallsNumber);
            }
            catch (Exception ex)
            {
                Logger.e2(TAG, "OnCreate Failed: " + ex.Message);
                Raygun.SendHandledException(ex);
            }
            Logger.i(TAG, "OnCreate Finished");
        }

        /// <summary>
        /// Starts MainActivity and finishes this activity; a failure to start is logged and
        /// reported instead of being thrown.
        /// </summary>
        private void GoToMainActivity()
        {
            Logger.i(TAG, "GoToMainActivity Started");
            try
            {
                StartActivity(typeof(MainActivity));
                Finish();
            }
            catch (Exception ex)
            {
                Logger.e2(TAG, "GoToMainActivity Failed: " + ex.Message);
                Raygun.SendHandledException(ex);
            }
            Logger.i(TAG, "GoToMainActivity Finished");
        }
    }
}
