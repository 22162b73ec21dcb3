/*
 * Runs the contact sync that follows registration on an IntentService worker thread. A
 * shared-prefs run state stops a repeat run once it has finished. Otherwise the service syncs
 * contacts, records registration analytics, copies the user's preferences and manual state from
 * the server, and pushes the full phone state. Progress percentages go out as broadcasts along the
 * way, followed by a sync-finished broadcast. An exception at any step leaves the state at
 * "Started", so the next intent runs the whole sequence again.
 */
using System;
using Android.App;
using Android.Content;
using Java.Util;
using Newtonsoft.Json;
using WelvaFen.Helpers;
using WelvaFen.DB;

namespace WelvaFen.Logics.Syncronization
{
    /// <summary>
    /// The Service attribute has Xamarin generate the manifest entry that lets this service be
    /// started by an intent.
    /// </summary>
    [Service]
	public class SyncContacts_Registration_IntentService : IntentService
	{
        /// <summary>
        /// Shared-prefs key for the run state; its stored value is one of the two constants below,
        /// or absent before the first run.
        /// </summary>
        public static string ServiceState = "ServiceState";

		private const string SYNC_CONTACTS_STARTED = "Started";
		private const string SYNC_CONTACTS_FINISHED = "Finished";

		/// <summary>
		/// The name passed to the base constructor names the IntentService worker thread that calls
		/// OnHandleIntent.
		/// </summary>
		public SyncContacts_Registration_IntentService() : base("SyncContactsService") {
            user = UserUtils.User;
        }

		private User user;

        private string TAG = "SyncContacts_Registration_IntentService";

		/// <summary>
		/// Action of the progress broadcast; the int extra under the key below carries the
		/// percentage.
		/// </summary>
		public static string BROADCAST_RECEIVER_INTENT_FILTER_SYNC_PERCENTAGE = "SyncPercentage";
		public static string BROADCAST_RECEIVER_EXTRAS_SYNC_PERCENTAGE = "Percentage";

		// the names the registration's receivers read
		public const string INTENT_SYNCING_PERCENTAGE = "SyncPercentage";
		/// <summary>
		/// Aliases the finished action of the change-detection service, so both services signal
		/// completion on one action.
		/// </summary>
		public const string INTENT_SYNCING_STATUS = SyncContacts_ChangesDetected_IntentService.BROADCAST_RECEIVER_INTENT_FILTER_SYNC_FINISHED;
		public const string BROADCAST_RECEIVER_EXTRAS_JUST_NOW_SYNCED_CONTACTS = "JustNowSyncedContacts";
		public const string BROADCAST_RECEIVER_EXTRAS_NUM_OF_CONTACTS = "NumOfContacts";
		public const string BROADCAST_RECEIVER_EXTRAS_NUM_OF_WELVAFEN_CONTACTS = "NumOfWelvaFenContacts";

		/// <summary>
		/// Steps run in a fixed order, with progress broadcasts between them. The trailing await
		/// means 95% is broadcast about 800 ms after 89%, once the continuation resumes.
		/// </summary>
		protected override async void OnHandleIntent(Intent intent) {

		    Logger.i(TAG, "OnHandleIntent Started");
			try {
				StopWatchSnap.Instance.WriteToLog("SyncContactsService");
				// Guard across runs: only a completed run writes "Finished", so a failed or
				// interrupted run is retried in full.
				if (SharedPrefsManager.GetPrefs(ServiceState) == SYNC_CONTACTS_FINISHED) {
					Logger.i(TAG, "OnHandleIntent Finished - contacts already synced");
					return;
				}
				SharedPrefsManager.SavePrefs(ServiceState, SYNC_CONTACTS_STARTED);

				DateTime startTime = DateTime.Now;

				SendBroadcast_SyncPercentage(13);

				Logger.i(TAG, "OnHandleIntent before sync contacts");
                
				// The counts returned here feed both analytics calls below, so the sync must
				// finish first.
				var syncResult = Contacts.ContactsLogics_SyncProcess.SyncContacts(this, UserUtils.User.PhoneNumber, UserUtils.User.Region, null);
                Logger.i(TAG, "OnHandleIntent after sync contacts");

                SendBroadcast_SyncPercentage(35);


				Logger.i(TAG, "OnHandleIntent Before Internal Registrations");
				Analytics.Analytics_Registration.Registered(syncResult.NumberOfContacts, syncResult.NumberOfWelvaFenContacts);
				Analytics.AppsFlyerAnalytics.UserRegistered(this, User.ShortLanguage, syncResult.NumberOfWelvaFenContacts);
				UserUtils.SaveRegistered(true);
				Logger.i(TAG, "OnHandleIntent After Internal Registrations");

				// The extra defaults to false, so callers that omit it get no padding delay.
				var shouldWait = intent.GetBooleanExtra("shouldWait", false);

				GetPrefAndManualStateFromServer();

				SendBroadcast_SyncPercentage(48);

				UpdateAutomaticStates();

				SendBroadcast_SyncPercentage(57);
				if (shouldWait) {
					Logger.i(TAG, "OnHandleIntent Before Wait");
					var totalTime = DateTime.Now - startTime;

                    // Pads the run to at least 7 s. For example, 4,200 ms elapsed gives a diff of
                    // 2,800 and a 2.8 s sleep; above 7,000 ms the diff is negative and nothing
                    // sleeps.
                    var diff = 7000 - Convert.ToInt32(totalTime.TotalMilliseconds);
					if (diff > 0) Java.Lang.Thread.Sleep(diff);
					Logger.i(TAG, "OnHandleIntent After Wait");
				}
				SendBroadcast_SyncPercentage(80);

				// The state is persisted before the finished broadcast, so an intent arriving
				// after that broadcast is skipped by the guard.
				SharedPrefsManager.SavePrefs(ServiceState, SYNC_CONTACTS_FINISHED);
				SendBroadcast_SyncFinished();

				SendBroadcast_SyncPercentage(89);

				Logger.i(TAG, "OnHandleIntent - 89%");

				await System.Threading.Tasks.Task.Delay(800);

				SendBroadcast_SyncPercentage(95);
			}
			catch(Exception e) {
				// The failure is logged and reported to Raygun only when a client is configured;
				// no finished broadcast is sent on this path.
				Logger.e2(TAG, "OnHandleIntent Failed " + e);
                if (Mindscape.Raygun4Net.RaygunClient.Current != null)
                {
                    Mindscape.Raygun4Net.RaygunClient.Current.SendInBackground(e, Helpers.Raygun.DefaultRayGunArguments);
                }
			}
			Logger.i(TAG, "OnHandleIntent Finished");
		}

		#region - On Finish -

		/// <summary>
		/// Builds a fresh intent per call, with the percentage as an int extra.
		/// </summary>
		private void SendBroadcast_SyncPercentage(int percentage) {
			Logger.i(TAG, "SendBroadcast_SyncPercentage Called, with percentage = " + percentage + "%");
			Intent intent = new Intent(BROADCAST_RECEIVER_INTENT_FILTER_SYNC_PERCENTAGE);
			intent.PutExtra(BROADCAST_RECEIVER_EXTRAS_SYNC_PERCENTAGE, percentage);
			SendBroadcast(intent); 
		}

		/// <summary>
		/// Sends no extras; only the action signals completion.
		/// </summary>
		private void SendBroadcast_SyncFinished() {
			Logger.i(TAG, "SendBroadcast_SyncFinished Started");
			Intent intent = new Intent(SyncContacts_ChangesDetected_IntentService.BROADCAST_RECEIVER_INTENT_FILTER_SYNC_FINISHED);
			SendBroadcast(intent);
			Logger.i(TAG, "SendBroadcast_SyncFinished Finished");
		}

		#endregion

		private void UpdateAutomaticStates () {
			Logger.i(TAG, "UpdateAutomaticStates Started");
			// Sending the full state is delegated entirely to FullStateSender, run synchronously
			// on this worker thread.
			var sender = new PhoneState.FullStateSender(this);
			sender.SendFullState();
			Logger.i(TAG, "UpdateAutomaticStates Finished");
		}

		/// <summary>
		/// Makes two blocking server calls. Each successful response is applied to user fields, and
		/// a failed one is ignored.
		/// </summary>
		private void GetPrefAndManualStateFromServer() {
			Logger.i(TAG, "GetPrefAndManualStateFromServer Started");
			var myUser = UserUtils.User;

			var userStatePreference = Global.ServerAccessLayer.UserPreferences.GetUserStatePreferences(this);

			// The three hide flags are copied only on success; otherwise they keep their cached
			// values.
			if(userStatePreference.Status == SharedCommuncationObjects.BaseResponse.ResponseStatus.Success){
				myUser.IsBatteryIndicatorsHidden = userStatePreference.Content.IsHideBatteryAndCharging;
				myUser.IsSoundIndicatorsHidden = userStatePreference.Content.IsHideRingerMode;
				myUser.IsStateColorHidden = userStatePreference.Content.IsHideManualAvailability;
			}

			var fullState = Global.ServerAccessLayer.MyFullState.GetMyFullStateFromServer(this);

			if(fullState.Status == SharedCommuncationObjects.BaseResponse.ResponseStatus.Success) {
				DataObjects.DataBaseObjects.State state = 
					new DataObjects.DataBaseObjects.State(fullState.Content.State);

				User.Availability = state.ManualAvailabilityState;
				// A missing nullable date becomes default(DateTime) instead of throwing.
				User.ManualAvailabilityDate = state.StateAvailabilityDate.GetValueOrDefault();
				User.UserText = state.StateText;

				User.WasTextUpdated = true;
				User.UserTextDate = state.StateTextDate.GetValueOrDefault();
			}

			// The user is written back if either server call succeeded.
			if (fullState.Status == SharedCommuncationObjects.BaseResponse.ResponseStatus.Success ||
			    userStatePreference.Status == SharedCommuncationObjects.BaseResponse.ResponseStatus.Success) {
				UserUtils.User = myUser;
            }
            Logger.i(TAG, "GetPrefAndManualStateFromServer Finished");
		}
	}
}
