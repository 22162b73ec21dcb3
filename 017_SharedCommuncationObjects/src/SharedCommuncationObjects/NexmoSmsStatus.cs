/*
 * Status codes with explicit values, so a numeric code casts to the same member no matter where
 * the member is declared. The numbering has gaps, such as 10 to 14 and 19 to 100, and 0 is
 * Success, which is also the default value.
 */
namespace SharedCommuncationObjects
{
    public enum NexmoSmsStatus
    {
        Success = 0,
        Throttled = 1,
        Incomplete = 2,
        InvalidValue = 3,
        InvalidCredentials = 4,
        InternalError = 5,
        GeneralError = 6,
        Blacklisted = 7,
        ApiKeyBarred = 8,
        QuotaExceeded = 9,
        DestinationNumberInUnsupportedNetwork = 15,
        CodeDoesntMatch = 16,
        TooManyAttempts = 17,
        TooManyRequestIds = 18,
        NoMatchingVerificationRequests = 101
    }
}
