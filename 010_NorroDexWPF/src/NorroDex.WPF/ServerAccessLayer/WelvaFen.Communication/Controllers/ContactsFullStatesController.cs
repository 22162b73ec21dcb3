/*
 * Wraps two calls to the server's "States" controller. One posts a contacts-states request and
 * returns the server's list of State objects; the other posts with no body and discards the
 * result. Both go through the shared IWelvaFenServer, so an offline device or a server error shows
 * up only as a Failure status in the returned response.
 */
using System.Collections.Generic;
using Android.Content;
using DataObjects.DataBaseObjects;
using WelvaFen.Helpers;
using SharedCommuncationObjects;

namespace WelvaFen.Communication
{
    public class ContactsFullStatesController
    {
        private const string TAG = "ContactsFullStatesController";
        private readonly IWelvaFenServer m_WelvaFenServer;
        private const string ControllerPrefix = "States";

        public ContactsFullStatesController(IWelvaFenServer server)
        {
            Logger.i(TAG, "C'tor Started");
            m_WelvaFenServer = server;
            Logger.i(TAG, "C'tor Finished");
        }

        public BaseResponse<List<State>> GetContactsFullStates(Context context, RequestContactsStates request)
        {
            Logger.i(TAG, "GetContactsFullStates Started");
            var response = m_WelvaFenServer.PostRequest<List<State>, RequestContactsStates>(context, ControllerPrefix, "GetContactsFullStates", request);
            Logger.i(TAG, "GetContactsFullStates Finished");
            return response;
        }

        public void DeleteMyInterestedContacts(Context context)
        {
            Logger.i(TAG, "DeleteMyInterestedContacts Started");
            // The response is ignored, so a failed delete is not reported to the caller.
            m_WelvaFenServer.PostRequest(context, ControllerPrefix, "DeleteMyInterestedContacts");
            Logger.i(TAG, "DeleteMyInterestedContacts Finished");
        }
    }
}
