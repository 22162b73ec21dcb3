/*
 * Fetches business information from the "BusinessPopup" server actions: a list of business numbers
 * and the details for one popup. Both methods take a caller-built request, post it through the
 * injected IWelvaFenServer and return the typed response without checking its status.
 */
using System.Collections.Generic;
using Android.Content;
using SharedCommuncationObjects;
using WelvaFen.Helpers;

namespace WelvaFen.Communication
{
    public class BusinessPopupController
    {
        private const string TAG = "BusinessPopupController";
        private readonly IWelvaFenServer m_WelvaFenServer;
        private const string ControllerPrefix = "BusinessPopup";

        public BusinessPopupController(IWelvaFenServer server)
        {
            Logger.i(TAG, "C'tor Started");
            m_WelvaFenServer = server;
            Logger.i(TAG, "C'tor Finished");
        }
        public BaseResponse<List<BusinessNumbersResponse>> GetBusinessNumbers(Context context, BusinessNumbersRequest request)
        {
            Logger.i(TAG, "GetBusinessNumbers Started");
            // The payload is a list holding one BusinessNumbersResponse for each entry the server
            // returns.
            var response = m_WelvaFenServer.PostRequest<List<BusinessNumbersResponse>, BusinessNumbersRequest>(context, ControllerPrefix, "GetBusinessNumbers", request);
            Logger.i(TAG, "GetBusinessNumbers Finished");
            return response;
        }
        public BaseResponse<BusinessPopupResponse> GetBusinessDetails(Context context, BusinessPopupRequest request)
        {
            Logger.i(TAG, "GetBusinessDetails Started");
            // Follows the same pattern as GetBusinessNumbers, but the payload is a single
            // BusinessPopupResponse.
            var response = m_WelvaFenServer.PostRequest<BusinessPopupResponse, BusinessPopupRequest>(context, ControllerPrefix, "GetBusinessDetails", request);
            Logger.i(TAG, "GetBusinessDetails Finished");
            return response;
        }
    }
}
