/*
 * Severity levels from Info at 0 up to Critical at 4, so numeric comparison ranks them.
 */
namespace SharedCommuncationObjects.Enums
{
    public enum ExceptionSeverity
    {
        Info = 0,
        Notice = 1,
        Warning = 2,
        Important = 3,
        Critical = 4,
    }
}
