/*
 * Sends crunch adds and deletes for a phone number to the "Crunch" server actions. When a call
 * does not return OK, the change is recorded in Global.PendingActions so that a later SendAll can
 * retry it.
 */
using Android.Content;
using WelvaFen.DB;
using WelvaFen.Helpers;
using Java.Lang;
using SharedCommuncationObjects;

namespace WelvaFen.Communication
{
    public class CrunchController
    {
        private const string TAG = "CrunchController";
        private const string ControllerPrefix = "Crunch";
        private readonly IWelvaFenServer m_WelvaFenServer;

        public CrunchController(IWelvaFenServer server)
        {
            Logger.i(TAG, "C'tor Started");
            m_WelvaFenServer = server;
            Logger.i(TAG, "C'tor Finished");
        }

        public BaseResponse AddCrunch(Context context, string crunchedPhoneNumber)
        {
            Logger.i(TAG, "AddCrunch Started");
            var request = new CrunchRequest
            {
                OnPhone = crunchedPhoneNumber
            };
            var response = m_WelvaFenServer.PostRequest<CrunchRequest>(context, ControllerPrefix, "AddCrunch", request);

            // Any status other than OK queues the add. If the number already has a pending add,
            // nothing changes; if it has a pending remove, that remove is cancelled instead.
            // SendAllInThread also calls this method, so a failed retry leaves the entry as it
            // was.
            if (response.Status != BaseResponse.ResponseStatus.OK) 
            {
                Global.PendingActions.AddCrunch(crunchedPhoneNumber);
            }
            Logger.i(TAG, "AddCrunch Finished");
            return response;
        }

        public BaseResponse DeleteCrunch(Context context, string crunchedPhoneNumber)
        {
            Logger.i(TAG, "DeleteCrunch Started");
            var request = new CrunchRequest
            {
                OnPhone = crunchedPhoneNumber
            };
            var response = m_WelvaFenServer.PostRequest<CrunchRequest>(context, ControllerPrefix, "DeleteCrunch", request);
            // A failure queues a remove in the same way, or cancels a pending add for the number
            // if one exists.
            if (response.Status != BaseResponse.ResponseStatus.OK) 
            {
                Global.PendingActions.RemoveCrunch(crunchedPhoneNumber);
            }
            Logger.i(TAG, "DeleteCrunch Finished");
            return response;
        }
    }
}
