using Android.Content;
using WelvaFen.Logics.Syncronization;

namespace WelvaFen.UI.Registration
{
	// this is the broadcast for sending percentage
    [BroadcastReceiver(Exported=false)]
    [IntentFilter(new string[] {SyncContacts_Registration_IntentService.INTENT_SYNCING_PERCENTAGE})]
    class SyncContactsRegistration_Percentage_BroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Receive the percentage syncing
        /// </summary>
        /// <param name="context">
        /// The Context in which the receiver is running.
        /// </param>
        /// <param name="intent">
        /// The Intent being received.
        /// </param>
        public override void OnReceive(Context context, Intent intent)
        {
            int percentage = intent.GetIntExtra(SyncContacts_Registration_IntentService.BROADCAST_RECEIVER_EXTRAS_SYNC_PERCENTAGE, 100);
            bool syncJustNow = intent.GetBooleanExtra(SyncContacts_Registration_IntentService.BROADCAST_RECEIVER_EXTRAS_JUST_NOW_SYNCED_CONTACTS, false);
            
            int numOfContactsSyncedJustNow = intent.GetIntExtra(SyncContacts_Registration_IntentService.BROADCAST_RECEIVER_EXTRAS_NUM_OF_CONTACTS, -1);
            int numOfWelvaFenContactsSyncedJustNow = intent.GetIntExtra(SyncContacts_Registration_IntentService.BROADCAST_RECEIVER_EXTRAS_NUM_OF_WELVAFEN_CONTACTS, -1);

            // show it
            RegistrationActivity registrationActivity = (RegistrationActivity)context;
            registrationActivity.ShowSyncPercentage(percentage, syncJustNow, numOfContactsSyncedJustNow, numOfWelvaFenContactsSyncedJustNow);
        }
    }
}
