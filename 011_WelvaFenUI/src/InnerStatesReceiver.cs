/*
 * Handles a connectivity broadcast by checking whether the internet is reachable, updating the
 * main activity's warning line, and refreshing contacts in the displayed fragment only when the
 * state has just changed to connected. The last known state is kept in shared preferences, so each
 * broadcast is compared with the one before it. Exceptions are sent to Raygun when a client
 * exists.
 */
using Android.Content;
using Mindscape.Raygun4Net;

namespace WelvaFen.PhoneState
{
    public class InnerStatesReceiver : BroadcastReceiver
    {
        private const string PrefName = "IsInternetConnectionOn";

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                bool isInternetAvailable = Global.Resources.ServerAccessLayer.Server.IsInternetOn(context);

                // The cast assumes the receiving context is MainActivity; any other context throws
                // here, and the catch below reports it.
                var mainActivity = (MainActivity)context;
                mainActivity.SetWarningLine(isInternetAvailable);

                if (ConnectivityChanged(isInternetAvailable))
                {
                    if (isInternetAvailable)
                    {
                        mainActivity.UpdateContactsInCurrentlyDisplayedFragment();
                    }
                }
            }
            catch (System.Exception exc)
            {
                RaygunClient rg = Mindscape.Raygun4Net.RaygunClient.Current;
                if (rg != null)
                {
                    rg.SendInBackground(exc, Global.Resources.DefaultRayGunArguments);
                }
            }
            
        }

        public static bool ConnectivityChanged(bool isNowConnected)
        {
            var wasConnected = SharedPrefsManager.GetPrefs(PrefName);
            SharedPrefsManager.SavePrefs(PrefName, isNowConnected.ToString());
            // The new state is saved before returning, so every call overwrites it. Example:
            // stored "False", now true gives "True", which differs, so the result is true. An
            // empty stored value gives false, so the first recorded state never counts as a
            // change.
            return (wasConnected != string.Empty && wasConnected != isNowConnected.ToString());
        }
    }
}
