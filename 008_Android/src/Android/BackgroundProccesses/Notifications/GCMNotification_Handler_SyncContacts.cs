/*
 * Handles a sync contacts push. It takes the normalized numbers from the latest phone calls and
 * syncs contacts with them for the current user's phone number and region. It then broadcasts an
 * allUpdated action so a running main screen can refresh. If the sync throws, the failure is
 * logged and reported and the broadcast is skipped.
 */
using Android.Content;

using WelvaFen.Logics.ConnectionsWithContacts;

using WelvaFen.Logics.MyProfile;
using Android.Provider;

using WelvaFen.Logics.Contacts;

using WelvaFen.Helpers;

namespace WelvaFen.Notifications
{
    class GCMNotification_Handler_SyncContacts : GCMNotification_BaseHandler
    {
		//*****************************
		private const string TAG = "GCMNotification_Handler_SyncContacts";
		//*****************************


		private readonly Context _context;

        public GCMNotification_Handler_SyncContacts(Context context, Intent intent) : base(context, intent)
		{
			_context = context;
		}

        public override void Handle()
		{
            Logger.i(TAG, "Handle Started");

            try
            {
                // Passed by ref so the call lookup can set it; its value is not used after that
                // call.
                long lastCallDate = 0;
                var phoneNumbers = CommuncationsWithContactsLogics_Calls.GetLatestPhoneCalls(m_Context, true, ref lastCallDate).ConvertAll(c => c.NormalizedPhoneNum);

                ContactsLogics_SyncProcess.SyncContacts(_context, UserUtils.User.PhoneNumber, UserUtils.User.Region, phoneNumbers);

                //**************************
                UpdateApplicationIfActive();
                //**************************
            }
			catch (System.Exception e)
			{
				Logger.e(TAG, "Handle Failed", e);
				Raygun.SendHandledException(e);
			}
			Logger.i(TAG, "Handle Finished");
		}

        //*************************
        private void UpdateApplicationIfActive()
        {
            Logger.i(TAG, "UpdateApplicationIfActive Started");
            // Sent with no target, so any receiver registered for this action gets it, and nothing
            // happens if none is registered.
            var updateIntent = new Intent("WelvafenUpdateContactMainActivity");
            updateIntent.PutExtra("action", "allUpdated");
            m_Context.SendBroadcast(updateIntent);
            Logger.i(TAG, "UpdateApplicationIfActive Finished");
        }
	}
}
