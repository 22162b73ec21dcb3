using Android.App;
using Android.Content;
using WelvaFen.Helpers;
using Mindscape.Raygun4Net;
using System;
using System.Collections.Generic;

namespace WelvaFen.Notifications
{
    class NotificationCancellationReceiver<T> : BroadcastReceiver
    {
        private readonly List<T> _crunchedContactIsAvailableList;
        private readonly int _notificationId;
        public static int NotificationCount = 0;


        public NotificationCancellationReceiver(int notificationId)
        {
            _notificationId = notificationId;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            var notificationId = intent.GetIntExtra("notificationId", _notificationId);
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.Cancel(notificationId);
            NotificationCount--;
            try
            {
                if (NotificationCount < 1) { context.UnregisterReceiver(this); }
            }
            catch (Exception ex)
            {
                if (RaygunClient.Current != null)
                {
                    RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                }
            }
        }

        public void RegisterReceiver(Context context, IntentFilter intentFilter)
        {
            if (NotificationCount == 0)
            {
                try
                {
                    context.RegisterReceiver(this, intentFilter);
                }
                catch (Exception) { }
            }
        }
    }
}
