using Android.Content;
using SharedCommuncationObjects;
using WelvaFen.Helpers;

namespace WelvaFen.PhoneState
{
    /// <summary>
    /// Sends the user's full state (UserUtils.User) to the server and clears what was waiting to be sent.
    /// </summary>
    public class FullStateSender
    {
        private const string TAG = "FullStateSender";

        private readonly Context m_Context;

        public FullStateSender(Context context)
        {
            m_Context = context;
        }

        /// <summary>Send only when a state changed since the last sending.</summary>
        public bool SendOnlyIfUpdated { get; set; }

        /// <returns>The server's answer; null when nothing was sent.</returns>
        public BaseResponse SendFullState()
        {
            Logger.i(TAG, "SendFullState Started");
            var user = UserUtils.User;
            bool isUpdated = DB.User.IsManualAvailabilityUpdated || DB.User.WasTextUpdated || user.BatteryModeUpdated || user.ChargingModeUpdated
                || user.ConversationModeUpdated || user.PhoneRingerModeUpdated || user.ShutDownModeUpdated;
            if (SendOnlyIfUpdated && !isUpdated)
            {
                Logger.i(TAG, "SendFullState Finished - nothing to update");
                return null;
            }
            var response = Global.ServerAccessLayer.MyFullState.SendMyFullStateToServer(m_Context, user.GetStateByBitsRequest(m_Context));
            if (response.Status == BaseResponse.ResponseStatus.OK)
            {
                DB.User.IsManualAvailabilityUpdated = false;
                user.BatteryModeUpdated = user.ChargingModeUpdated = user.ConversationModeUpdated = false;
                user.PhoneRingerModeUpdated = user.ShutDownModeUpdated = false;
                UserUtils.User = user;
            }
            Logger.i(TAG, "SendFullState Finished: " + response.Status);
            return response;
        }
    }
}
