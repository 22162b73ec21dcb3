/*
 * Handles connectivity broadcasts by updating the main activity's warning line. When the
 * connection comes back after an offline state was recorded, it also rebuilds the contacts of the
 * fragment on screen. The last seen state is stored in shared preferences as a bool's string form,
 * so a change can be detected from one broadcast to the next.
 */
using Android.Content;
using WelvaFen.Helpers;

namespace WelvaFen.UI
{
	/// <summary>
	/// This is the BroadcastReceiver class for internet-connection changed
	/// </summary>
	public class InternetConnectionOnOffBroadcastReceiver : BroadcastReceiver
	{
        const string PrefName = "IsInternetConnectionOn";
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                bool isConnectedNow = global::WelvaFen.Helpers.DeviceUtils.IsConnectedToInternet(context);
                // Requires the receiver to be registered with MainActivity as its context. Any
                // other context throws InvalidCastException, which is caught and reported below.
                var activity = (MainActivity)context;
                activity.SetWarningLine(isConnectedNow);
                bool force = ConnectivityChanged(isConnectedNow);
                if (force & isConnectedNow)
                {
                    // in case the connection was restored, rebuild the contacts of the currently displayed fragment
                    activity.UpdateContactsInCurrentlyDisplayedFragment();
                }
            }
            catch (System.Exception e)
            {
                Raygun.SendHandledException(e);
            }
        }

        public static bool ConnectivityChanged(bool isNowConnected)
        {
            string prefRes = SharedPrefsManager.GetPrefs(PrefName);
            SharedPrefsManager.SavePrefs(PrefName, isNowConnected.ToString());
            // Saves the new state first, then reports a change only if an earlier value exists and
            // differs. For example, stored "False" and now true gives true, while an empty
            // preference on first run gives false.
            return prefRes != "" && prefRes != isNowConnected.ToString();
        }
    }
}
