/*
 * Request extending BaseRequest with a region and a country number, and a result holding a display
 * form of a number and a plain phone number.
 */
namespace SharedCommuncationObjects
{
    public class UniformPhoneNumberDetailsRequest : BaseRequest
    {
        public string Region { get; set; }
        public string CountryNumber { get; set; }
    }

    public class UniformPhoneNumberDetails
    {
        public string NumberForDisplay { get; set; }
        public string PhoneNumber { get; set; }
    }
}
