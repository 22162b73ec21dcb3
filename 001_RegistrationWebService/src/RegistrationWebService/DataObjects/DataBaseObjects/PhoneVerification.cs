/*
 * Holds a verification code for a phone and device, plus the device type and non-nullable
 * CreationDate and ExpireDate values, under a long Id.
 */
using System;

namespace DataObjects.DataBaseObjects
{
    public class PhoneVerification
    {
        #region Fields
        public long Id { get; set; }
        public string VerificationCode { get; set; }
        public string Phone { get; set; }
        public string DeviceType { get; set; }
        public string DeviceId { get; set; }
        public DateTime ExpireDate { get; set; }
        public DateTime CreationDate { get; set; }
        #endregion Fields
    }
}
