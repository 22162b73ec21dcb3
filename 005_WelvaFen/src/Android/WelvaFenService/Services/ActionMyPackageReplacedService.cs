using System;
using System.Threading.Tasks;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;

using Android.Widget;
using Mindscape.Raygun4Net;
using WelvaFen.Analytics;
using WelvaFen.Helpers;
using SharedCommuncationObjects;

namespace WelvaFen.PhoneState
{
    [Service]
    public class ActionMyPackageReplacedService : IntentService
    {
        public const String ActionCompleted = "WelvaFen.PhoneState.ActionMyPackageReplacedService.ActionCompleted";
    	public const String ActionUnderway = "WelvaFen.PhoneState.ActionMyPackageReplacedService.ActionCompleted";
    	public const String ActionFailed = "Failed";
		public const String ExtraState = "ExtraState";
        public const String AsyncPackageUpdateConst = "WelvaFen.PhoneState.ActionMyPackageReplacedService.AsyncPackageUpdate";
        public const String SyncPackageUpdateConst = "WelvaFen.PhoneState.ActionMyPackageReplacedService.SyncPackageUpdate";
        private const String AsyncPackageUpdateStageConst = "WelvaFen.PhoneState.ActionMyPackageReplacedService.AsyncPackageUpdateStage";
        public const String ResetSharedPrefsConst = "WelvaFen.PhoneState.ActionMyPackageReplacedService.ResetSharedPrefs";
        public const String VersionCodeConst = "versionCode";

        StopWatchSnap _sw = StopWatchSnap.Instance;
        private const String TAG = "ActionMyPackageReplacedService";

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                WelvaFen.Global.s_GlobalContext = this;
                Logger.i(TAG, "ActionMyPackageReplacedService Started");
                var version = PackageManager.GetPackageInfo(this.PackageName, 0);

		        var shouldUpdate = ShouldUpdate (version.VersionCode, SharedPrefsManager.GetInt (ActionMyPackageReplacedService.VersionCodeConst));
                UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted = !shouldUpdate || (version.VersionCode == SharedPrefsManager.GetInt(VersionCodeConst));
				if (DAL.UpdateDb())
				{
                    SharedPrefsManager.SaveIntPrefs(VersionCodeConst, version.VersionCode); //save only after all update were succesfull
					UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted = true;
				}

                ActionMyPackageReplacedService.AsyncPackageUpdate(this);
            }
            catch (Java.Lang.Exception e)
            {
                if (Mindscape.Raygun4Net.RaygunClient.Current != null) Mindscape.Raygun4Net.RaygunClient.Current.SendInBackground(e, WelvaFen.Global.Resources.DefaultRayGunArguments);
            }
        }

	    public static void SyncPackageUpdate(Context context)
	    {
            Logger.i(TAG, "SyncPackageUpdate Started");
		    if (DAL.UpdateDb()) //update Sync's version of update
		    {
                SharedPrefsManager.SaveBooleanPrefs(SyncPackageUpdateConst, true);
                //if both sync and async are wait for update to be completed then update the fields 
                if (SharedPrefsManager.GetBoolean(AsyncPackageUpdateConst, false))
                {
                    UpdateCompleted(context);
                }

                var broadcastIntent = new Intent(ActionCompleted);
			    context.SendBroadcast(broadcastIntent);
		    }
	    }

        private static void UpdateCompleted(Context context)
        {
		    //no need to call callback function - The application does not wait until the database update is completed to continue
            //this is one of the only cases that the notifier is not connected to the activity. 
            Logger.i(TAG, "UpdateCompleted Started");
            SharedPrefsManager.SaveBooleanPrefs(ActionMyPackageReplacedService.ActionCompleted, true);

            var version = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            SharedPrefsManager.SaveIntPrefs(VersionCodeConst, version.VersionCode); //save only after all update were succesfull
        }


        public static void AsyncPackageUpdate(Context context)
        {
            // the code now executed in external thread.
			Task.Factory.StartNew(() =>   
			{
				Logger.i(ActionMyPackageReplacedService.TAG, "AsyncPackageUpdate Started");
				
				var version = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                
				var currentVersion = version.VersionCode;
				int actionProgress = SharedPrefsManager.GetInt(ActionMyPackageReplacedService.AsyncPackageUpdateStageConst);
                actionProgress = ActionMyPackageReplacedService.RunAction(actionProgress, 0, delegate { return WelvaFen.Global.Resources.ServerAccessLayer.Account.UpdateToken(context, UserUtils.GetPhoneNumber()); });					
                actionProgress = ActionMyPackageReplacedService.RunAction(actionProgress, 1, delegate { return WelvaFen.Global.Resources.ServerAccessLayer.Account.UpdateVersion(context, currentVersion); });					
                actionProgress = ActionMyPackageReplacedService.RunAction(actionProgress, 2, delegate { return ActionMyPackageReplacedService.RestoreWelvaFenContact(context); });					
                actionProgress = ActionMyPackageReplacedService.RunAction(actionProgress, 3, delegate { return WelvaFen.Global.Resources.ServerAccessLayer.States.UpdateTimeZone(context, UserUtils.GetMyTimeZone(true)); });					
                actionProgress = ActionMyPackageReplacedService.RunAction(actionProgress, 4, delegate { var name = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId); return WelvaFen.Global.Resources.ServerAccessLayer.Action.UpdateAndroidId(context, name); });

                if (actionProgress == 5)
				{
					SharedPrefsManager.SaveIntPrefs(ActionMyPackageReplacedService.AsyncPackageUpdateStageConst, 0);
                    SharedPrefsManager.SaveBooleanPrefs(ActionMyPackageReplacedService.AsyncPackageUpdateConst, true);
                    
                    //if both sync and async are wait for update to be completed then update the fields 
                    if (SharedPrefsManager.GetBoolean(ActionMyPackageReplacedService.SyncPackageUpdateConst, false))
                    {
                        UpdateCompleted(context);
                    }
					
				}
			});

        }

        public static BaseResponse RestoreWelvaFenContact(Context context)
        {
            if (DAL.IsWelvaFenContactsListEmpty())
            {
                WelvaFen.Logics.Contacts.ContactsLogics_SyncProcess.SyncContacts(WelvaFen.Global.s_ApplicationContext);
                var intent = new Intent("WelvaFen.SyncCompletedRestartReceiver");
                context.SendBroadcast(intent);
            }
	        
            return BaseResponse.CreateBaseResponse(true);
        }
        private static int RunAction(int actionProgress, int currentStage, Func<BaseResponse> func)
	    {
		    if (actionProgress == currentStage)
		    {
			    var response = func();
			    Logger.i(TAG, String.Concat(func.Method.Name, ": ", response.Status));
			    if (response.Status == BaseResponse.ResponseStatus.Success)
			    {
				    currentStage++;
				    SharedPrefsManager.SaveIntPrefs(ActionMyPackageReplacedService.AsyncPackageUpdateStageConst, currentStage);
			    }
		    }

		    return currentStage;
	    }

	    private static void MoveToNewServer(Context context)
	    {
		    if (InitSettings.ServerAddress != InitSettings.NEW_SERVER_ADDRESS)
		    {
			    Global.Resources.ServerAccessLayer.Account.ConvertOldTokenToNew(context);
		    } else
		    {
			    Global.Resources.ServerAccessLayer.Server.ServerAddressUpdated = true;
		    }
	    }

	    private static bool RefreshGcmCode(Context context)
	    {
		    var gcmReceiver = new GcmReceiver ();

		    var intentFilter = new IntentFilter("gcm");
		    context.RegisterReceiver(gcmReceiver, intentFilter);

            WelvaFen.Notifications.GCMNotifications_Registrar.Register(context);
		    for (int i = 0; i < 100; i++)
		    {
                Java.Lang.Thread.Sleep(200);
			    if (gcmReceiver.IsComplete)
				    break;
		    }

		    var gcmCode = SharedPrefsManager.GetPrefs("usergcmcode", String.Empty);
		    if (gcmCode == String.Empty)
		    {
			    context.UnregisterReceiver(gcmReceiver);
			    return false;
		    }

		    BaseResponse response;
		    while (true)
		    {
			    response = Global.Resources.ServerAccessLayer.Account.UpdateGcmCode(context, gcmCode);
				if (response != null && response.Status == BaseResponse.ResponseStatus.Success)
					break;

                Java.Lang.Thread.Sleep(2000);
		    }

		    context.UnregisterReceiver(gcmReceiver);
		    return response.Status == BaseResponse.ResponseStatus.Success;
	    }

	    public static bool ShouldUpdate(int currentVersion, int previouseVersion)
	    {
		    return  currentVersion > previouseVersion;
	    }

        public static void ResetSharedPrefs()
        {
            Logger.i(TAG, "ResetSharedPrefs Started");
		    var actionCompletedState = SharedPrefsManager.GetBoolean(ActionMyPackageReplacedService.ActionCompleted, false);
		    var asyncState = SharedPrefsManager.GetBoolean(ActionMyPackageReplacedService.AsyncPackageUpdateConst, false);
		    var syncState = SharedPrefsManager.GetBoolean(ActionMyPackageReplacedService.SyncPackageUpdateConst, false);
		    if (actionCompletedState && asyncState && syncState)
		    {
                SharedPrefsManager.SaveBooleanPrefs(ActionMyPackageReplacedService.ActionCompleted, false);
                SharedPrefsManager.SaveBooleanPrefs(ActionMyPackageReplacedService.AsyncPackageUpdateConst, false);
                SharedPrefsManager.SaveBooleanPrefs(ActionMyPackageReplacedService.SyncPackageUpdateConst, false);
                SharedPrefsManager.SaveIntPrefs(ActionMyPackageReplacedService.AsyncPackageUpdateStageConst, 0);
		    }
        }
        private class GcmReceiver : BroadcastReceiver
        {
            public bool IsComplete { get; set; }

            public override void OnReceive(global::Android.Content.Context context, global::Android.Content.Intent intent)
            {
                IsComplete = true;
            }
        }
    }
}
