/*
 * Verification start request holding the device type, device id and phone number as strings.
 */
namespace SharedCommuncationObjects
{
    public class SendPhoneVerificationRequest
    {
        public string DeviceType { get; set; }
        public string DeviceId { get; set; }
        public string PhoneNumber { get; set; }
    }
}
