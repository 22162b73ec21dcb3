/*
 * Reports whether the device has an active, connected network, using a single check through the
 * Android ConnectivityManager.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Java.Util;

namespace WelvaFen.Helpers
{
    public class DeviceUtils
    {
        public static bool IsConnectedToInternet(Context context)
        {
            var isConnected = false;
            try
            {
                // Any exception from getting the service or reading its state leaves the result
                // false instead of propagating.
                var connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
                var networkInfo = connectivityManager.ActiveNetworkInfo;
                // ActiveNetworkInfo is null when no network is active, which also yields false.
                isConnected = networkInfo != null && networkInfo.IsConnected;
            }
            catch (System.Exception)
            {
            }

            return isConnected;
        }
    }
}
