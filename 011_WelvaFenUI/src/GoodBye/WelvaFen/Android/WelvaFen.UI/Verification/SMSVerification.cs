using Android.Content;
using WelvaFen.Common;
using Global = GlobalUI.Resources.Global;
using System;
using Mindscape.Raygun4Net;
using Android.Database;
using System.Text.RegularExpressions;
using WelvaFen.Helpers;
using SharedCommuncationObjects;

namespace WelvaFen
{
    class SMSVerification
    {
        private const string TAG = "SMSVerification";

        /// <summary>
        /// Starts from the generic sending error, which is returned for a null response, when
        /// NotInAlphaList is true, or for any status the switch does not list.
        /// </summary>
        public static string RequestSMS_GetFailureReason(Context context, SendPhoneVerificationResponse sendVerifyingCodeToDeviceResponse)
        {
            Logger.i(TAG, "RequestSMS_FailureReason Started");
            string failureReason = context.Resources.GetString(Resource.String.error_sending_sms_code);

            if (sendVerifyingCodeToDeviceResponse == null)
            {
                return failureReason;
            }

            if (!sendVerifyingCodeToDeviceResponse.NotInAlphaList)
            {
                switch (sendVerifyingCodeToDeviceResponse.SmsResponseStatus)
                {
                    case NexmoSmsStatus.NonWhiteListed_Token:
                        failureReason = context.Resources.GetString(Resource.String.wrong_code);
                        break;
                    case NexmoSmsStatus.InvalidDestNumber:
                        failureReason = context.Resources.GetString(Resource.String.your_number_is_not_in_a_supported_network);
                        break;
                    case NexmoSmsStatus.Throttled:
                        // The match on "concurrent" ignores case, so "Concurrent" also selects the
                        // ten-minute message.
                        if (!string.IsNullOrEmpty(sendVerifyingCodeToDeviceResponse.SmsResponseErrorText) && sendVerifyingCodeToDeviceResponse.SmsResponseErrorText.ToLower().Contains("concurrent"))
                        {
                            failureReason = context.Resources.GetString(Resource.String.concurrent_attempts_resend_in_10_minutes);
                        }
                        else
                        {
                            failureReason = context.Resources.GetString(Resource.String.code_time_expired_try_to_resend);
                        }
                        break;
                    case NexmoSmsStatus.IncorrectPinCode:
                        failureReason = context.Resources.GetString(Resource.String.too_many_attempts_try_to_resend);
                        break;
                }
            }
            
            Logger.i(TAG, "RequestSMS_FailureReason Finished");
            return failureReason;
        }

        public static string VerifyReceivedSMS_GetFailureReason(Context context, VerifyPhoneResponse verifyPhoneResponse)
        {
            Logger.i(TAG, "VerifyReceivedSMS_GetFailureReason Started");
            // A null response, and the Success and InvalidDestNumber statuses, return this empty
            // initial value; any status not listed gets the registration error.
            string failureReason = "";

            if (verifyPhoneResponse == null)
            {
                return failureReason;
            }

            switch (verifyPhoneResponse.SmsResponseStatus)
            {
                case NexmoSmsStatus.NonWhiteListed_Token:
                    failureReason = context.Resources.GetString(Resource.String.wrong_code);
                    break;
                case NexmoSmsStatus.Throttled:
                    // Unlike the request variant, this match is case-sensitive, so "Concurrent"
                    // falls through to the expiry message.
                    if (!string.IsNullOrEmpty(verifyPhoneResponse.SmsResponseErrorText) && verifyPhoneResponse.SmsResponseErrorText.Contains("concurrent"))
                    {
                        failureReason = context.Resources.GetString(Resource.String.concurrent_attempts_resend_in_10_minutes);
                    }
                    else
                    {
                        failureReason = context.Resources.GetString(Resource.String.code_time_expired_try_to_resend);
                    }
                    break;
                case NexmoSmsStatus.TokenNotMatched:
                    failureReason = context.Resources.GetString(Resource.String.invalid_code);
                    break;
                case NexmoSmsStatus.IncorrectPinCode:
                    failureReason = context.Resources.GetString(Resource.String.too_many_attempts_try_to_resend);
                    break;
                case NexmoSmsStatus.Success:
                    break;
                case NexmoSmsStatus.InvalidDestNumber:
                    break;
                default:
                    failureReason = context.Resources.GetString(Resource.String.error_in_registration);
                    break;
            }
                
            Logger.i(TAG, "VerifyReceivedSMS_GetFailureReason Finished");

            return failureReason;
        }

        /// <summary>
        /// Returns the first four-digit run found in inbox messages from the last five minutes,
        /// newest first, or an empty string if none matches, the cursor is null or the query
        /// throws.
        /// </summary>
        public static string GetCodeFromSms(Context context)
        {
            Logger.i(TAG, "GetCodeFromSms Started");
            DateTime currentDateTime = TimeZone.CurrentTimeZone.ToUniversalTime(DateTime.Now);
            DateTime fiveMinutesAgo = currentDateTime.AddMinutes(-5);
            // The SMS provider's date column holds milliseconds since the Unix epoch, so the
            // cutoff is converted the same way. For example, a UTC now of 1,700,000,300,000 ms
            // gives a cutoff of 1,700,000,000,000.
            TimeSpan t = fiveMinutesAgo - new DateTime(1970, 1, 1);
            long timestamp = (long)t.TotalMilliseconds;
            String strTimestamp = "" + timestamp;
            String[] args = new String[] { strTimestamp };

            using (ICursor cursor = context.ContentResolver.Query(Android.Net.Uri.Parse("content://sms/inbox"), new[] { "address", "body" }, "date>?", args, "date desc"))
            {
                try
                {
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        do
                        {
                            // Index 1 is "body" because of the projection's order; the address is
                            // fetched but not read.
                            String msgData = cursor.GetString(1);
                            Regex regex = new Regex(@"\d{4}");
                            // Any four consecutive digits match, so "code 123456" yields "1234".
                            Match match = regex.Match(msgData);
                            if (match.Success)
                            {
                                String resultRegex = match.Value;
                                // Returning inside the using block still disposes the cursor, but
                                // the "Finished" log is skipped on this path.
                                return resultRegex;
                            }
                        } while (cursor.MoveToNext());
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are reported only when a Raygun client is configured, and the
                    // method then falls through to return an empty string.
                    if (RaygunClient.Current != null)
                    {
                        RaygunClient.Current.SendInBackground(ex, Global.Resources.DefaultRayGunArguments);
                    }
                }
            }

            Logger.i(TAG, "GetCodeFromSms Finished");


            return string.Empty;
        }
    }
}
