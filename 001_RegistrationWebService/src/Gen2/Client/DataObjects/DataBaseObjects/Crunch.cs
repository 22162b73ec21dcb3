/*
 * Carries two phone numbers, a device type and a GCM registration id, all as strings.
 */
namespace DataObjects.DataBaseObjects
{
    public class Crunch
    {
        #region Fields
        public string CruncherPhoneNumber { get; set; }
        public string TargetCrunchPhoneNumber { get; set; }
        public string DeviceType { get; set; }
        public string GcmRegistrationId { get; set; }
        #endregion Fields
    }
}
