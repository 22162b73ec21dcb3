/*
 * Contract for a user record. It holds the phone number, first and last names, push registration
 * id, device type, access token, messaging and email flags, app version code, Android id, an
 * optional external id, and nullable create and update times. FullName is read-only here.
 * RegisterRequest and SmsConfirmationRequest implement it.
 */
using System;

namespace SharedCommuncationObjects.ExternalClassInterfaces
{
    public interface IUser
    {
        string PhoneNumber { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        bool Status { get; set; }
        string GcmRegistrationId { get; set; }
        DateTime? CreateDate { get; set; }
        DateTime? UpdateDate { get; set; }
        string DeviceType { get; set; }
        string AccessToken { get; set; }
        bool HasWhatsapp { get; set; }
        bool HasEmailAddress { get; set; }
        string FullName { get; }
        int AppVersionCode { get; set; }
        string AndroidId { get; set; }
        long? UniqueExternalId { get; set; }
    }
}
