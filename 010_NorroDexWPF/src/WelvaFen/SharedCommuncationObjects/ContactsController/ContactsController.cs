/*
 * Reads and writes the server's contact blacklist through the "Contacts" actions. Each call posts
 * through the injected IWelvaFenServer and returns the response without checking its status.
 */
using Android.Content;
using WelvaFen.DB;
using WelvaFen.Helpers;
using System.Collections.Generic;
using SharedCommuncationObjects;

namespace WelvaFen.Communication
{
    public class ContactsController
    {
        private const string TAG = "ContactsController";

        private readonly IWelvaFenServer m_WelvaFenServer;
        private const string ControllerPrefix = "Contacts";

        public ContactsController(IWelvaFenServer server)
        {
            Logger.i(TAG, "C'tor Started");
            m_WelvaFenServer = server;
            Logger.i(TAG, "C'tor Finished");
        }


        public BaseResponse<BlackListResponse> GetBlackListedContacts(Context context)
        {
            Logger.i(TAG, "GetBlackListedContacts Started");
            // No request body is sent, and the blacklist comes back inside a BlackListResponse.
            var response = m_WelvaFenServer.PostRequest<BlackListResponse>(context, ControllerPrefix, "GetBlackListedContacts");
            Logger.i(TAG, "GetBlackListedContacts Finished");
            return response;
        }

        public BaseResponse SetBlackListedContacts(Context context, string region, List<PhoneBlacklistState> blackListStates)
        {
            Logger.i(TAG, "SetBlackListedContacts Started");
            // The full list of per-number states is sent together with one region that applies to
            // all of them.
            var request = new BlackListRequest
            {
                PhoneBlacklistState = blackListStates,
                Region = region
            };
            // The two-type overload is called with BaseResponse as the payload type, and the
            // result is returned as a plain BaseResponse.
            var response = m_WelvaFenServer.PostRequest<BaseResponse, BlackListRequest>(context, ControllerPrefix, "SetBlackListedContacts", request);
            Logger.i(TAG, "SetBlackListedContacts Finished");
            return response;
        }
    }
}
