/*
 * Wraps the "States" server actions. Each method logs its start and finish, posts one request
 * through the injected IWelvaFenServer under the States prefix, and returns the server's response
 * unchanged. Apart from the server reference no state is kept, so one instance can serve any
 * number of calls.
 */
using Android.Content;
using WelvaFen.DB;
using WelvaFen.Helpers;
using SharedCommuncationObjects;

namespace WelvaFen.Communication
{
    public class MyFullStateController
    {
        private const string TAG = "MyFullStateController";
        private const string ControllerPrefix = "States";
        private readonly IWelvaFenServer m_WelvaFenServer;

        public MyFullStateController(IWelvaFenServer server)
        {
            Logger.i(TAG, "C'tor Started");
            m_WelvaFenServer = server;
            Logger.i(TAG, "C'tor Finished");
        }

        public BaseResponse SendMyFullStateToServer(Context context, StateByBitsRequest request)
        {
            Logger.i(TAG, "SendMyFullStateToServer Started");
            // The caller-built state request is posted as is; PendingActions.SendAllInThread calls
            // this and, on an OK status, clears the user's manual-availability flag.
            var response = m_WelvaFenServer.PostRequest<StateByBitsRequest>(context, ControllerPrefix, "UpdateFullState", request);
            Logger.i(TAG, "SendMyFullStateToServer Finished");
            return response;
        }

        public BaseResponse SendMyTimeZoneToServer(Context context, double timeZone)
        {
            Logger.i(TAG, "SendMyTimeZoneToServer Started");
            var request = new BaseRequest<double>( timeZone);
            var response = m_WelvaFenServer.PostRequest<BaseRequest<double>>(context, ControllerPrefix, "UpdateTimeZone", request);
            Logger.i(TAG, "SendMyTimeZoneToServer Finished");
            return response;
        }

        public BaseResponse<ResponseState> GetMyFullStateFromServer(Context context)
        {
            Logger.i(TAG, "GetMyFullStateFromServer Started");
            var request = new RequestState();
            // RequestState is created with no fields set, and the two-type PostRequest overload
            // yields a response typed by ResponseState.
            var response = m_WelvaFenServer.PostRequest<ResponseState, RequestState>(context, ControllerPrefix, "GetFullState", request);
            Logger.i(TAG, "GetMyFullStateFromServer Finished");
            return response;
        }
    }
}
