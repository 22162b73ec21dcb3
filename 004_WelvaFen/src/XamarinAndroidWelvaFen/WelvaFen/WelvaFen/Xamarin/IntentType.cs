/*
 * Holds the "text/plain" MIME type for setting an Intent's type.
 */
namespace WelvaFen
{
    public static class IntentType
    {
        public const string TEXT_PLAIN = "text/plain";
    }
}
