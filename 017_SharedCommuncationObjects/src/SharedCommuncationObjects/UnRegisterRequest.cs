/*
 * Unregister request naming the device id, device type and verified phone number.
 */
namespace SharedCommuncationObjects
{
    public class UnRegisterRequest
    {
        public string DeviceId { get; set; }
        public string DeviceType { get; set; }
        public string VerifiedPhone { get; set; }
    }
}
