/*
 * Sends phone-number and device data to the "Actions" server actions: normalizing a number,
 * syncing contacts and recording the Android ID. Each method posts one request through the
 * injected IWelvaFenServer and returns the response as received, leaving status checks to the
 * caller.
 */
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Telephony;
using Android.Text;
using WelvaFen.DB;
using WelvaFen.Helpers;
using System;
using SharedCommuncationObjects;
using Exception = System.Exception;

namespace WelvaFen.Communication
{
    public class ActionController
    {
        private const string TAG = "ActionController";
        private const string ControllerPrefix = "Actions";
        private readonly IWelvaFenServer m_WelvaFenServer;

        public ActionController(IWelvaFenServer server)
        {
            Logger.i(TAG, "C'tor Started");
            m_WelvaFenServer = server;
            Logger.i(TAG, "C'tor Finished");
        }

        public BaseResponse<UniformPhoneNumberDetails> GetUniformPhoneNumberDetails(Context context, string region, string countryNumber, string phoneNumber)
        {
            Logger.i(TAG, "GetUniformPhoneNumberDetails Started");
            // The region, the country number and the raw number are sent together, and the typed
            // result comes back as UniformPhoneNumberDetails.
            var request = new UniformPhoneNumberDetailsRequest
            {
                PhoneNumber = phoneNumber,
                Region = region,
                CountryNumber = countryNumber
            };
            var response = m_WelvaFenServer.PostRequest<UniformPhoneNumberDetails, UniformPhoneNumberDetailsRequest>(context, ControllerPrefix, "GetUniformPhoneNumberDetails", request);
            Logger.i(TAG, "GetUniformPhoneNumberDetails Finished");
            return response;
        }

        public BaseResponse<ContactsResponse> SyncContacts(Context context, SyncContactsRequest syncContactsRequest)
        {
            Logger.i(TAG, "SyncContacts Started");
            // The caller builds the whole SyncContactsRequest; this method only forwards it and
            // returns the response carrying a ContactsResponse payload.
            var response = m_WelvaFenServer.PostRequest<ContactsResponse, SyncContactsRequest>(context, ControllerPrefix, "SyncContacts", syncContactsRequest);
            Logger.i(TAG, "SyncContacts Finished");
            return response;
        }

        public BaseResponse UpdateAndroidId(Context context, string androidId)
        {
            Logger.i(TAG, "UpdateAndroidId Started");
            // UpdateAndroidId on this line names the request type, not this method, and the
            // request carries only the given ID.
            var request = new UpdateAndroidId()
                {
                    AndroidId = androidId
                };
            var response = m_WelvaFenServer.PostRequest<UpdateAndroidId>(context, ControllerPrefix, "UpdateAndroidId", request);
            Logger.i(TAG, "UpdateAndroidId Finished");
            return response;
        }
    }
}
