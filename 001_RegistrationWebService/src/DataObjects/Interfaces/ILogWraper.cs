/*
 * Declares logging entry points by exception name or by Exception, optionally with key/value
 * parameters whose values are strings or objects.
 */
using System;
using System.Collections.Generic;

namespace DataObjects.Interfaces
{
    public interface ILogWraper
    {
        void WriteToLog(string exceptionName, params KeyValuePair<string, string>[] parameters);

        void WriteToLog(Exception ex, params KeyValuePair<string, string>[] parameters);

        void WriteToLog(Exception ex, params KeyValuePair<string, object>[] parameters);

        void WriteToLog(Exception ex);

    }
}
