/*
 * Confirmation request for a verification code that also implements IUser, so it carries a full
 * user profile. Beyond IUser, it holds the code the user entered, the verification request id, a
 * device id, a Bypass string, an initial state text and an optional time-zone offset.
 */
using SharedCommuncationObjects.ExternalClassInterfaces;

namespace SharedCommuncationObjects
{
    public class SmsConfirmationRequest : IUser
    {
        public string UserEnteredVerificationCode { get; set; }
        public string RequestId { get; set; }
        public string DeviceId { get; set; }
        public string Bypass { get; set; }
        public string StateText { get; set; }
        /// <summary>
        /// Nullable, unlike the double TimeZone in IState, so a missing offset stays distinct from
        /// an offset of zero.
        /// </summary>
        public double? MyTimeZone { get; set; }
        public string DeviceType { get; set; }
        public string PhoneNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool Status { get; set; }
        public string GcmRegistrationId { get; set; }
        public System.DateTime? CreateDate { get; set; }
        public System.DateTime? UpdateDate { get; set; }
        public string AccessToken { get; set; }
        public bool HasWhatsapp { get; set; }
        public bool HasEmailAddress { get; set; }
        public string AndroidId { get; set; }
        public long? UniqueExternalId { get; set; }
        public string FullName { get; private set; }
        public int AppVersionCode { get; set; }
    }
}
