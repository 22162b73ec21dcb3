// Stand-in: replacement of the WelvaFen web service (not the real server): phone-number normalising with libphonenumber.
using PhoneNumbers;

namespace WelvaFenServerStandIn
{
    public static class Phones
    {
        static readonly PhoneNumberUtil Util = PhoneNumberUtil.GetInstance();

        /// <summary>Parses a number in a region ("ZZ" when none: then it must start with '+'); null when unparseable.</summary>
        public static PhoneNumber Parse(string number, string region)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return null;
            }
            string r = string.IsNullOrWhiteSpace(region) ? "ZZ" : region.Trim().ToUpperInvariant();
            try
            {
                PhoneNumber parsed = Util.Parse(number.Trim(), r);
                return Util.IsPossibleNumber(parsed) ? parsed : null;
            }
            catch (NumberParseException)
            {
                return null;
            }
        }

        public static string ToE164(string number, string region)
        {
            PhoneNumber parsed = Parse(number, region);
            return parsed == null ? null : Util.Format(parsed, PhoneNumberFormat.E164);
        }

        /// <summary>The key the store uses for a number: E.164 when parseable, else the trimmed text.</summary>
        public static string Key(string number, string region) => ToE164(number, region) ?? (number ?? string.Empty).Trim();

        public static string ForDisplay(PhoneNumber number) => Util.Format(number, PhoneNumberFormat.NATIONAL);

        public static bool IsMobile(PhoneNumber number)
        {
            PhoneNumberType type = Util.GetNumberType(number);
            return type == PhoneNumberType.MOBILE || type == PhoneNumberType.FIXED_LINE_OR_MOBILE;
        }

        /// <summary>The region of an E.164 number ("US", "GB"...), null when unknown.</summary>
        public static string RegionOf(string e164)
        {
            PhoneNumber parsed = Parse(e164, null);
            string region = parsed == null ? null : Util.GetRegionCodeForNumber(parsed);
            return region == null || region == "ZZ" ? null : region;
        }

        public static string RegionOfCountryCode(string countryNumber)
        {
            int code;
            if (!int.TryParse((countryNumber ?? string.Empty).Trim().TrimStart('+'), out code))
            {
                return null;
            }
            string region = Util.GetRegionCodeForCountryCode(code);
            return region == "ZZ" ? null : region;
        }
    }
}
