using System.Collections.Generic;

namespace DataObjects.ServerModels
{
    public class ContactWithPhoneNumbers
    {
        public int Id { get; set; }
        public string DeviceType { get; set; }
        public List<FullPhoneNumber> PhoneNumbers { get; set; }
    }

    public class FullPhoneNumber
    {
        public string Number { get; set; }
        public string NormalizedNumber { get; set; }
        public bool IsMobile { get; set; }
        public bool IsInWelvafen { get; set; }
    }
}
