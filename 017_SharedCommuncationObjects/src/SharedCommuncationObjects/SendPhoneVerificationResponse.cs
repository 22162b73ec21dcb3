/*
 * Result of starting phone verification: a request id, a NotInAlphaList flag, and the SMS status
 * with its error text. The two string constants hold error-text fragments kept next to
 * SmsResponseErrorText, and DoesntExist is only a tail of a sentence.
 */
namespace SharedCommuncationObjects
{
    public class SendPhoneVerificationResponse
    {
        public string RequestId { get; set; }
        public bool NotInAlphaList { get; set; }

        public NexmoSmsStatus SmsResponseStatus { get; set; }
        public string SmsResponseErrorText { get; set; }

        public const string ConcurrentRequests =
            "The Nexmo platform was unable to process this message for the following reason: Concurrent verifications to the same number are not allowed";

        public const string DoesntExist = "was not found or it has been verified already";
    }
}
