/*
 * Verification result holding an SMS status code and its error text.
 */
namespace SharedCommuncationObjects
{
    public class VerifyPhoneResponse
    {
        public NexmoSmsStatus SmsResponseStatus { get; set; }
        public string SmsResponseErrorText { get; set; }
    }
}
