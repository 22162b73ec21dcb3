/*
 * Number categories numbered implicitly from FIXED_LINE at 0 to UNKNOWN at 11, so inserting or
 * reordering members shifts their values.
 */
namespace SharedCommuncationObjects
{
    public enum NumberType
    {
        FIXED_LINE,
        MOBILE,
        FIXED_LINE_OR_MOBILE,
        TOLL_FREE,
        PREMIUM_RATE,
        SHARED_COST,
        VOIP,
        PERSONAL_NUMBER,
        PAGER,
        UAN,
        VOICEMAIL,
        UNKNOWN
    }
}
