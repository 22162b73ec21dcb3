/*
 * Calls the "Alpha" server actions to fetch invitation and share links, passing each request
 * through the injected IWelvaFenServer and returning its response without inspecting the status.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Net.Wifi;
using WelvaFen.DB;
using WelvaFen.Helpers;
using SharedCommuncationObjects;

namespace WelvaFen.Communication
{
    public class AlphaController
    {
        private const string TAG = "AlphaController";
        private const string ControllerPrefix = "Alpha";
        private readonly IWelvaFenServer m_WelvaFenServer;

        public AlphaController(IWelvaFenServer server)
        {
            Logger.i(TAG, "C'tor Started");
            m_WelvaFenServer = server;
            Logger.i(TAG, "C'tor Finished");
        }
        public BaseResponse<List<string>> GetInvitationsUrlsForNumbers(Context context, string myPhoneNumber, string myRegion, List<string> phoneNumbersList)
        {
            Logger.i(TAG, "GetInvitationsUrlsForNumbers Started");
            // The caller's own number and region are sent with the invitee list in a single
            // request, and the response payload is a list of strings.
            var request = new GetInvitationUrlsRequest
            { PhoneNumber = myPhoneNumber, ContactRegion = myRegion, Invitees = phoneNumbersList };
            var response = m_WelvaFenServer.PostRequest<List<string>, GetInvitationUrlsRequest>(context, ControllerPrefix, "GetInvitationsUrls", request);
            Logger.i(TAG, "GetInvitationsUrlsForNumbers Finished");
            return response;
        }

        public BaseResponse<string> GetShareUrl(Context context)
        {
            Logger.i(TAG, "GetShareUrl Started");
            // Uses the PostRequest overload with no request body, since only the context and the
            // action name are passed.
            var response = m_WelvaFenServer.PostRequest<string>(context, ControllerPrefix, "GetShareUrl");
            Logger.i(TAG, "GetShareUrl Finished");
            return response;
        }
    }
}
