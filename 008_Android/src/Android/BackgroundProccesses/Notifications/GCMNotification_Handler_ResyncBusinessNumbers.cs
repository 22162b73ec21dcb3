using Android.Content;
using WelvaFen.Logics.Contacts;

using WelvaFen.Logics.ConnectionsWithContacts;

using WelvaFen.Logics.MyProfile;
using Android.Provider;
using WelvaFen.Helpers;

namespace WelvaFen.Notifications
{
    class GCMNotification_Handler_ResyncBusinessNumbers : GCMNotification_BaseHandler
    {
        private const string TAG = "GCMNotification_Handler_ResyncBusinessNumbers";

        public GCMNotification_Handler_ResyncBusinessNumbers(Context context, Intent intent) : base(context, intent)
		{
		}

        public override void Handle()
		{
            Logger.i(TAG, "Handle Started");
            try
            {
                //Sending a GCM can be done many times, i am not sure i will not get tons of ReSyncBusinessNumbers commands
                //To avoid tons of syncing commands - lets do this in the background process
                WelvaFenSharedPreferences.SetNeedToResyncBusinessNumbers(true);
            }
			catch (System.Exception e)
			{
				Logger.e(TAG, "Handle Failed", e);
				Raygun.SendHandledException(e);
			}
			Logger.i(TAG, "Handle Finished");
		}
	}
}
