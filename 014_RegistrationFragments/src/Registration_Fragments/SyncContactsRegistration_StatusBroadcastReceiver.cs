using System;
using Android.Content;
using WelvaFen.Logics.Syncronization;
using Java.Lang;
using Android.OS;
using System.Threading;

namespace WelvaFen.UI.Registration
{
	// this is the broadcast that handle the syncing status receieved
    [BroadcastReceiver(Exported=false)]
    [IntentFilter(new string[] {SyncContacts_Registration_IntentService.INTENT_SYNCING_STATUS})]
    public class SyncContactsRegistration_Status_BroadcastReceiver : BroadcastReceiver
    {
        private bool m_IsRegistered = false;       

        /// <summary>
        /// Registers this receiver if it is not registered yet
        /// </summary>
        public Intent RegisterReceiver(Context context, IntentFilter filter)
        {
            if (m_IsRegistered == false)
            {
                m_IsRegistered = true;
                return context.RegisterReceiver(this, filter);
            }

            return null;    
        }

        /// <summary>
        /// Unregisters this receiver if it is registered
        /// </summary>
        public void UnregisterReceiver(Context context)
        {
            if (m_IsRegistered == true)
                context.UnregisterReceiver(this);
            
            m_IsRegistered = false;
        }

        /// <summary>
        /// Handle the broadcast
        /// </summary>
        /// <param name="context">
        /// The Context in which the receiver is running.
        /// </param>
        /// <param name="intent">
        /// The Intent being received.
        /// </param>
        public override void OnReceive(Context context, Intent intent)
        {
            UnregisterReceiver(context);

            ThreadPool.QueueUserWorkItem(o =>
            {
                // invoke garbage collector
                GC.Collect();

                // sleep 1 sec
                Java.Lang.Thread.Sleep(1000);

                RegistrationActivity registrationActivity = (RegistrationActivity)context;
                if (registrationActivity != null)
                {
                    registrationActivity.RunOnUiThread(() =>
                    {
                        registrationActivity.SyncingContacts_Finished();
                    });
                }
            });            
        }
    }
}
