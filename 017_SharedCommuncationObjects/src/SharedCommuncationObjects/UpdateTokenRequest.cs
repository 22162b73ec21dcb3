/*
 * Token refresh request extending BaseRequest that carries the verified number, the last and
 * installed version names, a push registration id and the device type.
 */
namespace SharedCommuncationObjects
{
    public class UpdateTokenRequest : BaseRequest
    {
        public string VerifiedPhoneNumber { get; set; }
        public string LastVersionName { get; set; }
        public string InstalledVersionName { get; set; }
        public string GcmRegistrationId { get; set; }
        public string DeviceType { get; set; }
    }
}
