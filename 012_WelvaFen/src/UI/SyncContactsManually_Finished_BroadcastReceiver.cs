using Android.App;
using Android.Content;

namespace WelvaFen.UI
{
	/// <summary>
	/// This class encapsulates a BroadcastReceiver for getting a Sync-Contacts complete message from the SyncContactsService
	/// </summary>
	public class SyncContactsManually_Finished_BroadcastReceiver : BroadcastReceiver
	{
        #region Members

        private readonly MainActivity _mainActivity;
        private readonly ProgressDialog _progressDialog;
        private bool isRegistered = true;

        #endregion

        #region CTOR

        public SyncContactsManually_Finished_BroadcastReceiver(MainActivity mainActivity, ProgressDialog progressDialog)
        {
            _mainActivity = mainActivity;
            _progressDialog = progressDialog;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Handle a broadcast message.
        /// This will be called on the main thread when the broadcast is dispatched.
        /// </summary>
        /// <param name="context">The context in which the receiver is running.</param>
        /// <param name="intent">The Intent being received.</param>
        public override void OnReceive(Context context, Intent intent)
        {
            WelvaFen.Logics.Contacts.ContactsLogics.GetInstance().ReloadAllContacts(context);
            _mainActivity.RunOnUiThread(() =>
            {
                _progressDialog.Hide();
                _mainActivity.StartActivity(typeof(MainActivity));
                _mainActivity.Finish();
            });

            if (WelvaFenSharedPreferences.GetIsDisplayNotificationWidget() && Logics.GlobalLogics.s_WidgetNotificationServiceType != null)
            {
                //send an intent to widget for update of contact data
                Intent serviceIntent = new Intent(context, Logics.GlobalLogics.s_WidgetNotificationServiceType);
                serviceIntent.PutExtra("view", "start");
                context.StartService(serviceIntent);
            }
        }

        public void UnRegistered()
        {
            if (isRegistered)
            {
                isRegistered = false;
                _mainActivity.UnregisterReceiver(this);
            }
        }

        #endregion
    }
}
