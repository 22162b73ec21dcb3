/*
 * Writes application log lines to a rotating file through java.util.logging, with a formatter that
 * stamps each line with the time, milliseconds and thread details. Settings live in static fields:
 * the path must be set and SetEnable(true) called before log does anything. The first log call
 * lazily builds the single instance, which attaches a FileHandler. SetEnable(false) detaches and
 * closes that handler and drops the instance, so re-enabling builds a fresh one from the current
 * settings. Failures in setup, logging and shutdown are swallowed.
 */
using Android.App;
using Android.Text.Format;
using Android.Util;
using Java.IO;
using Java.Lang;
using Java.Util.Logging;

namespace WelvaFen.Helpers
{
    public class ELogger
    {
        /// <summary>
        /// Created lazily by GetELogger and cleared by SetEnable(false).
        /// </summary>
        static ELogger s_ELogger;

        private Java.Util.Logging.Logger logger;
        private FileHandler handler;
        private Formatter formater = new WelvaFenLogFormat();

        private static string m_LoggerName;
        private static string m_LogFilePath;
        private static string m_LogFileName;
        private static bool m_LogIsEnabled;

        public ELogger()
        {
        }

        /// <summary>
        /// Initialize reads the static settings at this moment, so setters called after the first
        /// log take effect only once the instance is rebuilt.
        /// </summary>
        static ELogger GetELogger()
        {
            if (s_ELogger == null)
            {
                s_ELogger = new ELogger();
                s_ELogger.Initialize();
            }
            return s_ELogger;
        }

        void Initialize()
        {
            try
            {
                logger = Java.Util.Logging.Logger.GetLogger(m_LoggerName);
                Log.Info("ELogger", "path=" + m_LogFilePath + "/" + m_LogFileName);
                // FileHandler arguments: a limit of 10,000,000 bytes per file, 5 files in
                // rotation, and appending to an existing file rather than truncating it.
                handler = new FileHandler(string.Format("{0}/{1}", m_LogFilePath, m_LogFileName), 10000000, 5, true);
                handler.Formatter = formater;
                logger.AddHandler(handler);
            }
            catch (IOException e) { }
        }

        public static void SetLoggerName(string loggerName)
        {
            m_LoggerName = loggerName;
        }

        public static void SetWorkPath(string logFilePath)
        {
            m_LogFilePath = logFilePath;
        }

        public static void SetWorkFileName(string logFileName)
        {
            m_LogFileName = logFileName;
        }

        public static void SetEnable(bool bEnable)
        {
            try
            {
                // Helpers.Logger.LogsEnabled is switched together with this class's own flag.
                Helpers.Logger.LogsEnabled = bEnable;
                m_LogIsEnabled = bEnable;
                // Only disabling tears the instance down; enabling just sets the flags and leaves
                // creation to the next log call.
                if (s_ELogger != null && !bEnable)
                {
                    s_ELogger.logger.RemoveHandler(s_ELogger.handler);
                    if (s_ELogger.handler != null)
                        s_ELogger.handler.Close();
                    s_ELogger = null;
                }
            }
            catch (Throwable e) { }

        }

        public static void log(string logMessage)
        {
            if (!m_LogIsEnabled)
                return;
            if (m_LogFilePath == null)
                return;

            try
            {
                // A fresh Throwable captures the current stack so the record can name a source
                // frame.
                Throwable stackException = new Throwable();
                stackException.FillInStackTrace();
                StackTraceElement[] trace = stackException.GetStackTrace();
                Java.Util.Logging.LogRecord record = new Java.Util.Logging.LogRecord(Java.Util.Logging.Level.Info, logMessage);
                global::Java.Lang.Object[] newArray = new global::Java.Lang.Object[1];
                // Index 1 is taken as the frame one above index 0; with a stack of one frame or
                // fewer, the source fields stay unset and the parameter stays null.
                if (trace.Length > 1)
                {
                    record.SourceClassName = trace[1].ClassName;
                    record.SourceMethodName = trace[1].MethodName;
                    newArray[0] = trace[1].LineNumber;
                }
                // The line number sits at parameter index 0, while WelvaFenLogFormat prints
                // parameters only from index 1 onward, so it does not appear in the formatted
                // line.
                record.SetParameters(newArray);
                ELogger.GetELogger().logger.Log(record);
            }
            catch (System.Exception e) { }

        }


    }
    class WelvaFenLogFormat : Formatter
    {
        public override string Format(LogRecord logRecord)
        {
            // The remainder of the timestamp within its second, from 0 to 999; for example,
            // 1234567 ms gives 567.
            long millis = logRecord.Millis - (logRecord.Millis / 1000) * 1000;
            Time time = new Time();
            time.Set(logRecord.Millis);

            Thread trd = Thread.CurrentThread();
            var str = millis.ToString();
            // Pads to three digits, so 7 becomes "007" and 45 becomes "045".
            if (str.Length > 3) str = str.Substring(0, 3);
            else if (str.Length == 1) str = str = "00" + str;
            else if (str.Length == 2) str = str = "0" + str;

            // %D and %T give month/day/year and hours:minutes:seconds, followed by the padded
            // milliseconds, then the id and name of the thread running Format and the record's
            // thread id.
            string msg = time.Format("%D %T.") + str + " (" + trd.Id + "/" +
                                        trd.Name + "/" + logRecord.ThreadID +
                            ") " + logRecord.Message + "\r\n";

            // Each parameter after the first is written on its own tab-indented line.
            if (logRecord.GetParameters().Length > 1)
            {
                for (int i = 1; i < logRecord.GetParameters().Length; i++)
                    msg += "\t\t\t\t\t" + logRecord.GetParameters()[i] + "\r\n";
            }
            return msg;
        }
    }
}
