/*
 * Client log entry holding an optional client time, the phone number, title, message, type, call
 * stack and extra text. Severity is a nullable ExceptionSeverity, so an entry can omit it, unlike
 * a plain enum, which would fall back to Info at 0.
 */
#region

using System;
using SharedCommuncationObjects.Enums;

#endregion

namespace SharedCommuncationObjects
{
    public class LogEventRequest
    {
        public DateTime? ClientTime { get; set; }
        public string   PhoneNumber { get; set; }
        public string   Title       { get; set; }
        public string   Message     { get; set; }
        public string   Type        { get; set; }
        public ExceptionSeverity? Severity    { get; set; }
        public string   CallStack   { get; set; }
        public string   Extra       { get; set; }
    }
}
