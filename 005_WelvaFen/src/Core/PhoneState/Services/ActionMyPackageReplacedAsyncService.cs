using Android.App;
using Android.Content;
using Android.OS;

using Android.Widget;
using Mindscape.Raygun4Net;
using Java.Lang;

namespace WelvaFen.PhoneState
{
    [Service]
    class ActionMyPackageReplacedAsyncService : IntentService
    {
        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                ActionMyPackageReplacedService.AsyncPackageUpdate(this);
            }
            catch(Exception e)
            {
                if (RaygunClient.Current != null) RaygunClient.Current.SendInBackground(e, WelvaFen.Global.Resources.DefaultRayGunArguments);
            }
        }
    }
}
