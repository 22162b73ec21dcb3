/*
 * Runs the post-update work for a replaced package. OnHandleIntent hands off to
 * AsyncPackageUpdate, which queues a Task that calls RefreshGcmCodeIfNeeded_Silently and then runs
 * six numbered stages through chained RunAction calls. The last stage reached is kept in shared
 * preferences under AsyncPackageUpdateStageConst. When all six succeed in one pass, the Task
 * resets that stage to 0 and sets the async-update flag. It also marks the whole update completed
 * if the sync-update flag is already true. The current version code is saved on every pass that
 * gets past the stages.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics;
using WelvaFen.Logics.BusinessPopup;
using WelvaFen.Logics.ConnectionsWithContacts;
using WelvaFen.Logics.Contacts;
using WelvaFen.Logics.Registration;
using WelvaFen.PhoneState;
using SharedCommuncationObjects;
using Java;
using static WelvaFen.Global;
using WelvaFen.Logics.MyProfile;
using WelvaFen.DAL;
using static WelvaFen.UserUtils;

namespace WelvaFen.PhoneState
{

    [Service]
    public class MyPackageReplacedIntentService : IntentService
    {
        public const string ActionCompleted = "WelvaFen.PhoneState.ActionMyPackageReplacedService.ActionCompleted";
        public const string ActionUnderway = "WelvaFen.PhoneState.ActionMyPackageReplacedService.ActionCompleted";
        public const string AsyncPackageUpdateConst = "WelvaFen.PhoneState.ActionMyPackageReplacedService.AsyncPackageUpdate";
        public const string SyncPackageUpdateConst = "WelvaFen.PhoneState.ActionMyPackageReplacedService.SyncPackageUpdate";
        const string AsyncPackageUpdateStageConst = "WelvaFen.PhoneState.ActionMyPackageReplacedService.AsyncPackageUpdateStage";
        public const string ResetSharedPrefsConst = "WelvaFen.PhoneState.ActionMyPackageReplacedService.ResetSharedPrefs";
        public const string ActionFailed = "Failed";
        public const string ExtraState = "ExtraState";

        static readonly string TAG = "MyPackageReplacedIntentService";
        public const string VersionCodeConst = "versionCode";

        /// <summary>
        /// AsyncPackageUpdate only queues the work and returns, so this method ends before the
        /// stages run; the catch covers only Java exceptions raised while queuing.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            Logger.i(TAG, "OnHandleIntent Started");
            try
            {
                AsyncPackageUpdate(this);
            }
            catch (Java.Lang.Exception ex)
            {
                Logger.e(TAG, "OnHandleIntent Failed", ex);
                Raygun.SendHandledException(ex);
            }
            Logger.i(TAG, "OnHandleIntent Finished");
        }

        /// <summary>
        /// Called only after all six stages have succeeded and the sync-update flag is true; it
        /// sets the ActionCompleted flag.
        /// </summary>
        static void UpdateCompleted(Context context)
        {
            Logger.i(TAG, "UpdateCompleted Started");
            SharedPrefsManager.SaveBooleanPrefs(ActionCompleted, true);
            var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
        }

        public static void AsyncPackageUpdate(Context context)
        {
            System.Action action = () =>
            {
                Logger.i(TAG, "AsyncPackageUpdate Started");
                Analytics_Async_Package_Update.AsyncPackageUpdate_Started();

                GCMNotificationsLogics.RefreshGcmCodeIfNeeded_Silently(context, false);

                var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                var versionCode = packageInfo.VersionCode;

                // The stage reached by an earlier pass; it becomes the progress given to the first
                // RunAction call.
                int actionProgres = SharedPrefsManager.GetInt(AsyncPackageUpdateStageConst);

                // Each RunAction gets the previous call's return as its progress and runs its own
                // stage only when the two are equal. It returns the stage plus one on success and
                // the stage unchanged otherwise. From progress 0 with every stage succeeding, the
                // chain returns 1, 2 and so on up to 6. If stage 2 fails, it returns 2, so stages
                // 3 to 5 see 2, 3 and 4 and skip. The result is then 5 and the stored stage stays
                // 2.
                int result = 
                    RunAction(RunAction(RunAction(RunAction(RunAction(RunAction(actionProgres, 0, () => { return Global.ServerAccessLayer.Account.UpdateToken(context, GetPhoneNumber()); }),
                                                                                   1, () => { return Global.ServerAccessLayer.Account.UpdateVersion(context, versionCode); }),
                                                                                   2, () => { return RestoreWelvaFenContact(context); }),
                                                                                   3, () => { return Global.ServerAccessLayer.MyFullState.SendMyTimeZoneToServer(context, GetMyTimeZone(true)); }),
                                                                                   4, () => 
                                                                                       { 
                                                                                           String androidId = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                                                                                           return Global.ServerAccessLayer.Action.UpdateAndroidId(context, androidId); 
                                                                                       }),
                                                                                    5, () => 
                                                                                       { 
                                                                                           WelvaFen.Logics.BusinessPopup.BusinessPopupLogics.GetInstance().GetBusinessPhoneNumbersFromServer(context);
                                                                                           // Stage 5 always reports success, whatever the
                                                                                           // business-number fetch does.
                                                                                           return BaseResponse.CreateBaseResponse(true, null, null); 
                                                                                       });

                // 6 comes back only when all six stages ran and succeeded in this pass.
                if (result == 6)
                {
                    // All actions completed
                    SharedPrefsManager.SaveIntPrefs(AsyncPackageUpdateStageConst, 0);
                    SharedPrefsManager.SaveBooleanPrefs(AsyncPackageUpdateConst, true);
                    if (SharedPrefsManager.GetBoolean(SyncPackageUpdateConst, false))
                    {
                        UpdateCompleted(context);
                    }
                }

                // Saved on every pass regardless of the result. Stage 2 reads this key before it
                // is overwritten, so RestoreWelvaFenContact sees the version stored by an earlier
                // pass.
                SharedPrefsManager.SaveIntPrefs(VersionCodeConst, packageInfo.VersionCode);

                Analytics_Async_Package_Update.AsyncPackageUpdate_Finished();
                Logger.i(TAG, "AsyncPackageUpdate Finished");
            };
            //// Start the worker
            Task.Factory.StartNew(action);
        }

        /// <summary>
        /// Re-syncs contacts from the recent call list when the local contact list is empty or the
        /// version code saved by an earlier pass is below 131. It then broadcasts a sync-completed
        /// intent. It returns a success response in every case that does not throw.
        /// </summary>
        public static BaseResponse RestoreWelvaFenContact(Context context)
        {
            Logger.i(TAG, "RestoreWelvaFenContact Started");
            if (WelvaFenDB_WelvaFenContacts.IsWelvaFenContactsListEmpty() || SharedPrefsManager.GetInt(VersionCodeConst) < 131)
            {
                long lastCallDate = 0;
                var latestCalls = CommuncationsWithContactsLogics_Calls.GetLatestPhoneCalls(context, true, ref lastCallDate).ConvertAll(c => c.NormalizedPhoneNum);
                ContactsLogics_SyncProcess.SyncContacts(context, UserUtils.User.PhoneNumber, UserUtils.User.Region, latestCalls);
                Intent broadcastIntent = new Intent("WelvaFen.SyncCompletedRestartReceiver");
                context.SendBroadcast(broadcastIntent);
            }
            BaseResponse response = BaseResponse.CreateBaseResponse(true, null, null);
            Logger.i(TAG, "RestoreWelvaFenContact Finished");
            return response;
        }

        /// <summary>
        /// Analytics start and finish events are recorded for every stage, including skipped ones.
        /// The stored stage is written only after a success, so a failed or throwing stage leaves
        /// it unchanged. Only Java exceptions are caught; any other exception escapes the Task's
        /// action, so the later stages, the reset and the version save do not run.
        /// </summary>
        static int RunAction(int actionProgress, int currentStage, System.Func<BaseResponse> func)
        {
            Logger.i(TAG, "RunAction Started");
            Analytics_Async_Package_Update.AsyncActionStage_Started(currentStage);
            try
            {
                if (actionProgress == currentStage)
                {
                    var response = func.Invoke();
                    Logger.i(TAG, func.Method.Name + ": " + response.Status);
                    if (response.Status == BaseResponse.ResponseStatus.Succeeded)
                    {
                        currentStage++;
                        SharedPrefsManager.SaveIntPrefs(AsyncPackageUpdateStageConst, currentStage);
                    }
                }
            }
            catch (Java.Lang.Exception ex)
            {
                Logger.e(TAG, "RunAction Failed", ex);
                Raygun.SendHandledException(ex);
            }
            Logger.i(TAG, "RunAction Finished");
            Analytics_Async_Package_Update.AsyncActionStage_Finished(currentStage);
            return currentStage;
        }

        /// <summary>
        /// True only when the current version is strictly greater; equal versions give false.
        /// </summary>
        public static bool ShouldUpdate(int currentVersion, int previouseVersion)
        {
            Logger.i(TAG, "ShouldUpdate Started");
            bool shouldUpdate = currentVersion > previouseVersion;
            Logger.i(TAG, "ShouldUpdate Finished");
            return shouldUpdate;
        }
    }
}
