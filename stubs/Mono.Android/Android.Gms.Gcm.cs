// Stand-in for Google Play services' GCM client (Android.Gms.Gcm): not Google's service; the registration
// id is made by the device once and kept in its data folder.
using System;
using System.IO;
using Android.Runtime;

namespace Android.Gms.Gcm
{
    public class GoogleCloudMessaging : Java.Lang.Object
    {
        public static GoogleCloudMessaging GetInstance(Android.Content.Context context)
        {
            return new GoogleCloudMessaging();
        }

        public string Register(params string[] senderIds)
        {
            var file = Path.Combine(Host.DataDir, "gcm-registration-id");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(Host.DataDir);
                File.WriteAllText(file, "gcm-" + Guid.NewGuid().ToString("N"));
            }
            return File.ReadAllText(file);
        }
    }
}
