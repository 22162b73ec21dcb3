using Android.Content;
using Contacts = Android.Provider.ContactsContract.Contacts;
using WelvaFen.Helpers;
using WelvaFen.Logics.Contacts;
using Mindscape.Raygun4Net;
using System;

namespace WelvaFen.Notifications
{
    class GCMNotification_Handler_SyncContacts : GCMNotification_BaseHandler
    {
        readonly Context _context;
        public GCMNotification_Handler_SyncContacts(Context context, Intent intent) : base(context, intent)
        {
            _context = context;
        }
        public override void Handle()
        {
            try
            {
                if (!UserUtils.IsApplicatioWaitingForUpdateLogicToBeCompleted) { return; }
                ContactsLogics_SyncProcess.SyncContacts(_context);
                UpdateApplicationIfActive();
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

        private void UpdateApplicationIfActive()
        {
            var broadcastIntent = new Intent("WelvafenUpdateContactMainActivity");
            broadcastIntent.PutExtra("action", "allUpdated");
            context.SendBroadcast(broadcastIntent);
        }
    }
}
