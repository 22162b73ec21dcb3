/*
 * Registration request that itself implements IUser, so it can stand in as a user record. It can
 * also copy its core fields onto another IUser through UpdateUserObject. DeviceTypeEnum numbers
 * Android 0 and Apple 1, while the DeviceType property stays a free string.
 */
using System;
using SharedCommuncationObjects.ExternalClassInterfaces;

namespace SharedCommuncationObjects
{
    public class RegisterRequest : IUser
    {
        public string PhoneNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool Status { get; set; }
        public string GcmRegistrationId { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string DeviceType { get; set; }
        public string FullName { get; private set; }
        public int AppVersionCode { get; set; }
        public string AccessToken { get; set; }
        public bool HasWhatsapp { get; set; }
        public bool HasEmailAddress { get; set; }
        public string AndroidId { get; set; }
        public long? UniqueExternalId { get; set; }

        public enum DeviceTypeEnum
        {
            Android =0,
            Apple = 1
        }

        /// <summary>
        /// Copies only the two names, the phone number, the push registration id and the device
        /// type. Other fields of the target, such as AccessToken or AppVersionCode, keep their
        /// values, and a null user throws NullReferenceException.
        /// </summary>
        public void UpdateUserObject(IUser user)
        {
            user.FirstName = FirstName;
            user.LastName = LastName;
            user.PhoneNumber = PhoneNumber;
            user.GcmRegistrationId = GcmRegistrationId;
            user.DeviceType = DeviceType;
        }


        /// <summary>
        /// False when either PhoneNumber or GcmRegistrationId is null or empty; a whitespace-only
        /// value still counts as present.
        /// </summary>
        public bool Valid
        {
            get
            {
                return !string.IsNullOrEmpty(PhoneNumber) &&
                    !string.IsNullOrEmpty(GcmRegistrationId);
            }
        }
    }
}
