using Android.Content;
using Newtonsoft.Json;
using System;

namespace WelvaFen.Notifications
{
    abstract class GCMNotification_BaseHandler
    {
        protected Context context;
        protected Intent intent;
        static int _notificationId;

        public abstract void Handle();

        protected GCMNotification_BaseHandler(Context context, Intent intent)
        {
            this.context = context;
            this.intent = intent;
        }

        public static int NotificationId { get { return _notificationId++; } }

        protected string GetDeviceType()
        {
            string additionalInfo = intent.GetStringExtra("AdditionalInfo");
            if (string.IsNullOrEmpty(additionalInfo)) { return null; }
            try
            {
                var typedAdditionalInfo = JsonConvert.DeserializeObject<SharedCommuncationObjects.UserAddedToWelvaFenAdditionalInfo>(additionalInfo);
                if (typedAdditionalInfo != null) { return typedAdditionalInfo.DeviceType; }
            }
            catch (Exception )
            {

            }
            return null;
        }
    }
}
