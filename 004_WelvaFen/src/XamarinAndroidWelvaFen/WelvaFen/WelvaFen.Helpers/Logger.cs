/*
 * Sends log messages to Android's Log and, when the static LogsEnabled flag is true, also passes a
 * "tag message" line to ELogger.log. While the flag is false, the i, v, d and w methods write only
 * to Android Log, and only for tags listed in AlwaysEnabledTags. The e and e2 methods ignore both
 * the flag and the tag list.
 */
using System;
using Android.Util;

namespace WelvaFen.Helpers
{
    public class Logger
    {
        public static string LOGGER_NAME_WELVAFEN = "WelvaFenLog";
        public static string LOGGER_FILENAME_WELVAFEN = "welvafen.log";

        /// <summary>
        /// findInTags compares against these entries with exact, case-sensitive string equality, so
        /// "registrationactivity" would not match.
        /// </summary>
        private static String[] AlwaysEnabledTags = { "RegistrationActivity" };
        /// <summary>
        /// Public and static, so any caller can switch it for the whole process; the change takes
        /// effect on the next call.
        /// </summary>
        public static bool LogsEnabled = false;

        public static void i(string tag, string message)
        {
            // On this path ELogger is skipped even for a listed tag, which reaches only Android
            // Log.
            if (!LogsEnabled)
            {
                if (findInTags(tag))
                {
                    Log.Info(tag, message);
                }
            }
            else
            {
                Log.Info(tag, message);
                ELogger.log(tag + " " + message);
            }
        }

        public static void v(string tag, string message)
        {
            if (!LogsEnabled)
            {
                if (findInTags(tag))
                {
                    Log.Verbose(tag, message);
                }
            }
            else
            {
                Log.Verbose(tag, message);
                ELogger.log(tag + " " + message);
            }
        }

        public static void d(string tag, string message)
        {
            if (!LogsEnabled)
            {
                if (findInTags(tag))
                {
                    Log.Debug(tag, message);
                }
            }
            else
            {
                Log.Debug(tag, message);
                ELogger.log(tag + " " + message);
            }
        }

        public static void w(string tag, string message)
        {
            if (!LogsEnabled)
            {
                if (findInTags(tag))
                {
                    Log.Warn(tag, message);
                }
            }
            else
            {
                Log.Warn(tag, message);
                ELogger.log(tag + " " + message);
            }
        }

        /// <summary>
        /// Unlike i, v, d and w, this writes to both sinks every time, with no check of LogsEnabled
        /// or the tag list.
        /// </summary>
        public static void e2(string tag, string message)
        {
            Log.Error(tag, message);
            ELogger.log(tag + " " + message);
        }

        /// <summary>
        /// The ELogger line carries only exp.Message, with no stack trace, and inner exceptions are
        /// followed one level deep.
        /// </summary>
        public static void e(string tag, string message, Java.Lang.Throwable exp)
        {
            Log.Error(tag, message, new object[] { exp });
            ELogger.log(tag + " " + message + ". Exception: " + exp.Message);
            if (exp.InnerException != null)
            {
                ELogger.log(tag + " Inner Exception" + exp.InnerException.Message + ". Exception: " + exp.InnerException.Message);
            }
        }

        /// <summary>
        /// Adds the stack trace for the exception and its direct inner exception; any deeper
        /// nesting is not written to ELogger.
        /// </summary>
        public static void e(string tag, string message, Exception exp)
        {
            Log.Error(tag, message, exp);
            ELogger.log(tag + " " + message + ". Exception: " + exp.Message + ", StackTrace: " + exp.StackTrace);
            if (exp.InnerException != null)
            {
                ELogger.log(tag + " Inner Exception" + exp.InnerException.Message + ". Exception: " + exp.InnerException.Message + ", StackTrace: " + exp.InnerException.StackTrace);
            }
        }

        /// <summary>
        /// Linear scan of AlwaysEnabledTags; a null tag matches no entry, so it returns false.
        /// </summary>
        private static bool findInTags(String tag)
        {

            for (int i = 0; i < AlwaysEnabledTags.Length; i++)
            {
                if (AlwaysEnabledTags[i].Equals(tag))
                {
                    return true;
                }
            }
            return false;
        }


    }
}
