/*
 * Upgrade screen that compares the package's version code with the stored "versionCode" preference
 * through MyPackageReplacedIntentService.ShouldUpdate. When no update is needed it goes straight
 * to MainActivity. Otherwise it shows the loading layout, creates the database tables and resyncs
 * contacts using recent call numbers and the user's profile. It stores the new version code only
 * when the sync succeeds, then opens MainActivity.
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
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Runtime;
using Android.Views.Animations;

namespace WelvaFen.UI
{
    [Activity(Label = "WaitForAppliactionUpdate")]
    public class WaitForAppliactionUpdate : Activity
    {
        private const string TAG = "WaitForAppliactionUpdate";

        protected override void OnCreate(Bundle bundle)
        {
            Logger.i(TAG, "OnCreate Started");
            base.OnCreate(bundle);
            ThemesManager.ApplyTheme(this);
            try
            {
                // When this is true, MainActivity has already been started and this activity
                // finished, so OnCreate just returns.
                bool shouldGoToMainActivity = ShouldGoToMainActivity();
                if (shouldGoToMainActivity)
                {
                    return;
                }
                SetContentView(Resource.Layout.main_activity_loading);
                FindViewById<LinearLayout>(Resource.Id.loadingContactsLinearLayout).Visibility = ViewStates.Visible;

                int colorPrimary600 = ResourcesUtils.resolveData(this, Resource.Attribute.theme_primary_color_600);
                int colorAccent = (int)Color.Red;

                FindViewById<TextView>(Resource.Id.loadingContactsTextView).Text = GetString(Resource.String.we_are_upgrading_please_wait);
                ApplicationLogics.CreateDBTables();
                List<string> latestCallsNumber = CommuncationsWithContactsLogics_Calls.GetLatestPhoneCalls_Numbers(this);
                MyProfileModel myData = MyProfileLogics.GetMyProfileProperties();
                string myPhoneNumber = myData.MyPhoneNumber;
                string myRegion = myData.MyRegion;

                SyncContactsResults syncContactsResults = ContactsLogics_SyncProcess.SyncContacts(this, myPhoneNumber, myRegion, latestCallsNumber);

                // Saving only on success leaves the old code stored after a failed sync, so the
                // next comparison still sees the old value. MainActivity opens in either case.
                if (syncContactsResults.Succeeeded)
                {
                    var currentPackage = this.PackageManager.GetPackageInfo(this.PackageName, 0);
                    SharedPrefsManager.SaveIntPrefs(
                        "versionCode",
                        currentPackage.VersionCode);
                }
                GoToMainActivity();
            }
            catch (Exception ex)
            {
                Logger.e2(TAG, "OnCreate Failed: " + ex.Message);
                Raygun.SendHandledException(ex);
            }
            Logger.i(TAG, "OnCreate Finished");
        }

        /// <summary>
        /// Returns true after it has already started MainActivity, so the caller must stop further
        /// setup.
        /// </summary>
        private bool ShouldGoToMainActivity()
        {
            var currentPackage = this.PackageManager.GetPackageInfo(this.PackageName, 0);
            int newVersioncode = currentPackage.VersionCode;
            int oldVersionCode = SharedPrefsManager.GetInt("versionCode");

            var shouldUpdate = MyPackageReplacedIntentService.ShouldUpdate(newVersioncode, oldVersionCode);
            if (!shouldUpdate)
            {
                GoToMainActivity();
                return true;
            }
            return false;
        }

        private void GoToMainActivity()
        {
            Logger.i(TAG, "GoToMainActivity Started");
            try
            {
                // Finish removes this screen, so going back from MainActivity does not return to
                // it.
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
