/*
 * Sends the user's hide-battery, hide-manual-availability and hide-ringer-mode switches to the
 * server's "UserPreferences" controller, and reads back the stored state preferences. Each update
 * builds the same kind of request: the bool value plus a name matching the method, for example
 * "IsHideRingerMode" for UpdateIsHideRingerMode. The request goes through the shared
 * IWelvaFenServer, which also handles offline checks and token updates.
 */
using Android.Content;
using SharedCommuncationObjects;
using WelvaFen.Helpers;

namespace WelvaFen.Communication
{
    public class UserPreferencesController
    {
        private const string TAG = "UserPreferencesController";
        private readonly IWelvaFenServer m_WelvaFenServer;
        private const string ControllerPrefix = "UserPreferences";

        public UserPreferencesController(IWelvaFenServer server)
        {
            Logger.i(TAG, "C'tor Started");
            m_WelvaFenServer = server;
            Logger.i(TAG, "C'tor Finished");
        }

        public BaseResponse UpdateIsHideBatteryAndCharging(Context context, bool stateValue)
        {
            Logger.i(TAG, "UpdateIsHideBatteryAndCharging Started");
            // ValueName carries the preference name alongside the bool. If a new switch is added
            // here, its name must match the one the server expects.
            var request = new BaseRequest<bool, string> { Value = stateValue, ValueName = "IsHideBatteryAndCharging" };
            // This uses the non-generic PostRequest overload, so only the status and comment come
            // back, with no typed payload.
            var response = m_WelvaFenServer.PostRequest(context, ControllerPrefix, "UpdateIsHideBatteryAndCharging", request);
            Logger.i(TAG, "UpdateIsHideBatteryAndCharging Finished");
            return response;
        }

        public BaseResponse UpdateIsHideManualAvailability(Context context, bool stateValue)
        {
            Logger.i(TAG, "UpdateIsHideManualAvailability Started");
            var request = new BaseRequest<bool, string> { Value = stateValue, ValueName = "IsHideManualAvailability" };
            var response = m_WelvaFenServer.PostRequest(context, ControllerPrefix, "UpdateIsHideManualAvailability", request);
            Logger.i(TAG, "UpdateIsHideManualAvailability Finished");
            return response;
        }

        public BaseResponse UpdateIsHideRingerMode(Context context, bool stateValue)
        {
            Logger.i(TAG, "UpdateIsHideRingerMode Started");
            var request = new BaseRequest<bool, string> { Value = stateValue, ValueName = "IsHideRingerMode" };
            var response = m_WelvaFenServer.PostRequest(context, ControllerPrefix, "UpdateIsHideRingerMode", request);
            Logger.i(TAG, "UpdateIsHideRingerMode Finished");
            return response;
        }

        public BaseResponse<UserStatePreferencesResponse> GetUserStatePreferences(Context context)
        {
            Logger.i(TAG, "GetUserStatePreferences Started");
            // This is the bodiless overload. The server address, controller prefix and method name
            // alone decide what is fetched, and the result arrives typed as
            // UserStatePreferencesResponse.
            var response = m_WelvaFenServer.PostRequest<UserStatePreferencesResponse>(context, ControllerPrefix, "GetUserStatePreferences");
            Logger.i(TAG, "GetUserStatePreferences Finished");
            return response;
        }
    }
}
