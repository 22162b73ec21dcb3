/*
 * MessageType tells exceptions from info; Log and SmsLog declare no members.
 */
using System;

namespace DataObjects.DataBaseObjects
{
    public enum MessageType { Exception, Info }

    public class Log
    {
    }

    public class SmsLog
    {
    }
}
