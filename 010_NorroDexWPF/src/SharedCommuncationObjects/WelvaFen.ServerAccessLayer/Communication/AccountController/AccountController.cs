/*
 * Maps phone registration and account upkeep to the "Account" server actions: request a
 * verification code, confirm it with the code and device details, and later update the push
 * registration code, the installed version and the token. Every method builds one request object,
 * posts it through the injected IWelvaFenServer, logs around the call and hands the response back
 * without checking its status.
 */
using System;
using Android.Content;
using SharedCommuncationObjects;
using WelvaFen.DB;
using WelvaFen.Helpers;
using Object = Java.Lang.Object;

namespace WelvaFen.Communication
{
    public class AccountController
    {
        private const string TAG = "AccountController";

        private readonly IWelvaFenServer m_WelvaFenServer;
        private const string ControllerPrefix = "Account";

        public AccountController(IWelvaFenServer server)
        {
            Logger.i(TAG, "C'tor Started");
            m_WelvaFenServer = server;
            Logger.i(TAG, "C'tor Finished");
        }

        public BaseResponse<VerifyPhoneResponse> VerifyPhoneCode(Context context, string phoneNumber, string verificationCode, string gcmRegistrationId, string bypass, long? msKey, double myTimeZone, string userText, string androidId)
        {
            Logger.i(TAG, "VerifyPhoneCode Started");
            // A null msKey is sent as 0 in UniqueExternalId, so the field always holds a number:
            // msKey null gives 0, msKey 42 gives 42.
            var request = new SmsConfirmationRequest
            {
                PhoneNumber = phoneNumber,
                GcmRegistrationId = gcmRegistrationId,
                Bypass = bypass,
                UserEnteredVerificationCode = verificationCode,
                UniqueExternalId = msKey ?? 0,
                                  MyTimeZone = myTimeZone,
                StateText = userText,
                AndroidId = androidId
            };
            var response = m_WelvaFenServer.PostRequest<VerifyPhoneResponse, SmsConfirmationRequest>(context, ControllerPrefix, "VerifyPhoneCode", request);
            Logger.i(TAG, "VerifyPhoneCode Finished");
            return response;
        }

        public BaseResponse<SendPhoneVerificationResponse> SendVerifyingCodeToDevice(Context context, string phoneNumber)
        {
            Logger.i(TAG, "SendVerifyingCodeToDevice Started");
            // DeviceType is fixed to the string Android; only the phone number comes from the
            // caller.
            var request = new RegisterRequest
            {
                PhoneNumber = phoneNumber,
                DeviceType = "Android"
            };
            var response = m_WelvaFenServer.PostRequest<SendPhoneVerificationResponse, RegisterRequest>(context, ControllerPrefix, "SendVerifyingCodeToDevice", request);
            Logger.i(TAG, "SendVerifyingCodeToDevice Finished");
            return response;
        }

        public BaseResponse UpdateGcmCode(Context context, string gcmCode)
        {
            Logger.i(TAG, "UpdateGcmCode Started");
            var request = new UpdateGcmRequest
            {
                GcmCode = gcmCode,
            };
            // This uses the single-type PostRequest overload, so only a plain BaseResponse comes
            // back, with no payload.
            var response = m_WelvaFenServer.PostRequest<UpdateGcmRequest>(context, ControllerPrefix, "UpdateGcmCode", request);
            Logger.i(TAG, "UpdateGcmCode Finished");
            return response;
        }

        public BaseResponse UpdateVersion(Context context, int installedVersionCode)
        {
            Logger.i(TAG, "UpdateVersion Started");
            // The version code is wrapped in the generic BaseRequest<int> rather than a dedicated
            // request type.
            var request = new BaseRequest<int>(installedVersionCode);
            var response = m_WelvaFenServer.PostRequest<BaseRequest<int>>(context, ControllerPrefix, "UpdateVersion", request);
            Logger.i(TAG, "UpdateVersion Finished");
            return response;
        }

        public BaseResponse UpdateVersionCode(Context context, int installedVersionCode)
        {
            Logger.i(TAG, "UpdateVersionCode Started");
            var request = new BaseRequest<int>(installedVersionCode);
            // Posts to the same UpdateVersion action with the same BaseRequest<int> wrapper as
            // UpdateVersion, so the two methods send identical requests and differ only in their
            // log text.
            var response = m_WelvaFenServer.PostRequest<BaseRequest<int>>(context, ControllerPrefix, "UpdateVersion", request);
            Logger.i(TAG, "UpdateVersionCode Finished");
            return response;
        }

        public BaseResponse UpdateToken(Context context, string myPhoneNumber)
        {
            Logger.i(TAG, "UpdateToken Started");
            // The request carries only the given phone number.
            var request = new UpdateTokenRequest{ PhoneNumber = myPhoneNumber};
            var response = m_WelvaFenServer.PostRequest<UpdateTokenRequest>(context, ControllerPrefix, "UpdateToken", request);
            Logger.i(TAG, "UpdateToken Finished");
            return response;
        }
    }
}
