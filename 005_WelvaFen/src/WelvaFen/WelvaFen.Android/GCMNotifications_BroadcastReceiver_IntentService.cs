using Android.App;
using Android.Content;
using Android.OS;
using WelvaFen.Helpers;
using Mindscape.Raygun4Net;
using WelvaFen.Notifications;
using System;

namespace WelvaFen
{
    [Service]
    public class GCMNotifications_BroadcastReceiver_IntentService : IntentService
    {
        private static readonly object LOCK = new object();
        private const string REGISTRATION = "com.google.android.c2dm.intent.REGISTRATION";
        private const string RECEIVE = "com.google.android.c2dm.intent.RECEIVE";
        private static PowerManager.WakeLock sWakeLock;

        public static void RunIntentInService(Context context, Intent intent)
        {
            lock (LOCK)
            {
                if (sWakeLock == null)
                {
                    PowerManager pm = PowerManager.FromContext(context);
                    sWakeLock = pm.NewWakeLock(
                        WakeLockFlags.Partial, "My WakeLock Tag");
                }
            }

            sWakeLock.Acquire();
            intent.SetClass(context, typeof(GCMNotifications_BroadcastReceiver_IntentService));
            context.StartService(intent);
        }

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                RouteByIntent(intent);
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
            finally
            {
                lock (LOCK)
                {
                    if (sWakeLock != null) sWakeLock.Release();
                }
            }
        }

        private void RouteByIntent(Intent intent)
        {
            Context context = ApplicationContext;
            string action = intent.Action;

            if (action.Equals(REGISTRATION))
            {
                HandleRegistration(context, intent);
            }
            else if (action.Equals(RECEIVE))
            {
                HandleMessage(context, intent);
            }
        }



        void HandleMessage(Context context, Intent intent)
        {
            var handler = GCMNotifications_BroadcastReceiver_HandlersFactory.GetNotificationHandler(context, intent);
            handler.Handle();
        }

        private void HandleRegistration(Context context, Intent intent)
        {
            string gcmToken = intent.GetStringExtra("registration_id");
            AppUtils.SaveUserGCMCode(gcmToken);

            var respondIntent = new Intent("gcm");
            SendBroadcast(respondIntent);
        }
    }
}
