/*
 * Runs after an app upgrade. If the installed version code needs no update step, it goes straight
 * to MainActivity. Otherwise it shows an upgrading message, creates the database tables and syncs
 * contacts. On a successful sync it stores the new version code and sets the waiting flag, then
 * forwards. The stored "versionCode" preference is what ShouldGoToMainActivity compares against on
 * later launches. An exception in OnCreate is logged and reported, and the activity stays open
 * without navigating.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mindscape.Raygun4Net;
using WelvaFen;
using WelvaFen.Helpers;
using WelvaFen.PhoneState;
using Resource = WelvaFen.Resource;
using ContactsLogics_SyncProcess = WelvaFen.Logics.Contacts.ContactsLogics_SyncProcess;
using Logger = WelvaFen.Helpers.Logger;

namespace WelvaFen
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
                // When this returns true, MainActivity has already been started and this activity
                // finished, so setup is skipped.
                if (ShouldGoToMainActivity())
                {
                    return;
                }
                SetContentView(Resource.Layout.main_activity_loading);
                var loadingContactsLinearLayout = FindViewById<LinearLayout>(Resource.Id.loadingContactsLinearLayout);
                loadingContactsLinearLayout.Visibility = ViewStates.Visible;
                var loadingTextView = FindViewById<TextView>(Resource.Id.loadingContactsTextView);
                loadingTextView.Text = GetString(Resource.String.we_are_upgrading_please_wait);
                DAL.CreateAllTables();
                if (ContactsLogics_SyncProcess.SyncContacts(this).Succeeeded)
                {
                    var pInfo = PackageManager.GetPackageInfo(PackageName, 0);
                    // The version code is saved only after a successful sync. After a failed sync
                    // the next launch still compares against the old value.
                    SharedPrefsManager.SaveIntPrefs("versionCode", pInfo.VersionCode);
                    UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted = true;
                }
                // This runs whether or not the sync succeeded; only the saved version and flag
                // depend on success.
                GoToMainActivity();
            }
            catch (System.Exception exc)
            {
                Logger.e2(TAG, "OnCreate Failed: " + exc.Message);
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(exc, Global.Resources.DefaultRayGunArguments);
                }
            }

            Logger.i(TAG, "OnCreate Finished");
        }

        private bool ShouldGoToMainActivity()
        {
            var pInfo = PackageManager.GetPackageInfo(PackageName, 0);
            var shouldUpdate = ActionMyPackageReplacedService.ShouldUpdate(pInfo.VersionCode,
                SharedPrefsManager.GetInt("versionCode"));

            // The flag is true when no update is needed or when the stored code equals the
            // installed one. Example: installed 42 and stored 42 give true whatever ShouldUpdate
            // returns.
            UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted = !shouldUpdate || pInfo.VersionCode == SharedPrefsManager.GetInt("versionCode");
            if (shouldUpdate) return false;
            GoToMainActivity();
            return true;
        }

        private void GoToMainActivity()
        {
            Logger.i(TAG, "GoToMainActivity Started");
            try
            {
                StartActivity(typeof(MainActivity));
                // Finishing removes this loading screen from the back stack, so Back from
                // MainActivity does not return here.
                Finish();
                StopWatchSnap.Instance.WriteToLog("WaitForAppliactionUpdate GotTo MainActivity");
            }
            catch (System.Exception exc)
            {
                Logger.e2(TAG, "GoToMainActivity Failed: " + exc.Message);
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(exc, Global.Resources.DefaultRayGunArguments);
                }
            }
            Logger.i(TAG, "GoToMainActivity Finished");
        }
    }
}
