// Stand-in for the Android host (Mono.Android): java.util dates and calendars, java.text formats and
// java.util.logging, as the app uses them, in the device's local time zone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date(long millis)
        {
            Time = millis;
        }

        /// <summary>java's deprecated constructor: year since 1900, month from 0.</summary>
        public Date(int year, int month, int day, int hour, int minute)
        {
            var local = new System.DateTime(1900 + year, 1, 1, 0, 0, 0, DateTimeKind.Local)
                .AddMonths(month).AddDays(day - 1).AddHours(hour).AddMinutes(minute);
            Time = new DateTimeOffset(local).ToUnixTimeMilliseconds();
        }

        public long Time { get; set; }

        internal System.DateTime ToLocalDateTime()
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(Time).LocalDateTime;
        }
    }

    public enum CalendarField
    {
        Year = 1,
        Month = 2,
        DayOfMonth = 5,
        DayOfYear = 6,
        HourOfDay = 11,
        Minute = 12,
    }

    public partial class TimeZone : Java.Lang.Object
    {
        public static TimeZone Default { get { return new TimeZone(); } }
    }

    public class GregorianCalendar : Calendar
    {
        public GregorianCalendar(TimeZone zone) { }
    }

    public class Calendar : Java.Lang.Object
    {
        protected System.DateTime m_Local = Android.Runtime.Host.Now;

        public Date Time { get { return new Date(TimeInMillis); } }

        /// <summary>month from 0, as java counts them</summary>
        public void Set(int year, int month, int day, int hour, int minute, int second)
        {
            m_Local = new System.DateTime(year, 1, 1, hour, minute, second, DateTimeKind.Local).AddMonths(month).AddDays(day - 1);
        }

        public static Calendar Instance { get { return new Calendar(); } }

        public long TimeInMillis
        {
            get { return new DateTimeOffset(m_Local).ToUnixTimeMilliseconds(); }
            set { m_Local = DateTimeOffset.FromUnixTimeMilliseconds(value).LocalDateTime; }
        }

        public int Get(CalendarField field)
        {
            switch (field)
            {
                case CalendarField.Year: return m_Local.Year;
                case CalendarField.Month: return m_Local.Month - 1;
                case CalendarField.DayOfMonth: return m_Local.Day;
                case CalendarField.DayOfYear: return m_Local.DayOfYear;
                case CalendarField.HourOfDay: return m_Local.Hour;
                default: return m_Local.Minute;
            }
        }

        public void Add(CalendarField field, int amount)
        {
            switch (field)
            {
                case CalendarField.Year: m_Local = m_Local.AddYears(amount); break;
                case CalendarField.Month: m_Local = m_Local.AddMonths(amount); break;
                case CalendarField.HourOfDay: m_Local = m_Local.AddHours(amount); break;
                case CalendarField.Minute: m_Local = m_Local.AddMinutes(amount); break;
                default: m_Local = m_Local.AddDays(amount); break;
            }
        }
    }
}

namespace Java.Text
{
    public class DateFormat : Java.Lang.Object
    {
        protected readonly string m_Pattern;

        public DateFormat(string pattern)
        {
            m_Pattern = pattern;
        }

        /// <summary>Formats with java's pattern letters (d, M, y, H, h, m, s, a).</summary>
        public string Format(Java.Util.Date date)
        {
            var time = date.ToLocalDateTime();
            var net = m_Pattern.Replace("a", "tt");
            return time.ToString(net, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class SimpleDateFormat : DateFormat
    {
        public SimpleDateFormat(string pattern) : base(pattern)
        {
        }
    }
}

namespace Java.Util.Logging
{
    public class Level : Java.Lang.Object
    {
        public static readonly Level Info = new Level();
    }

    public class LogRecord : Java.Lang.Object
    {
        static int s_Sequence;
        Java.Lang.Object[] m_Parameters = new Java.Lang.Object[0];

        public LogRecord(Level level, string message)
        {
            Message = message;
            Millis = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            ThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
            SequenceNumber = ++s_Sequence;
        }

        public string Message { get; set; }
        public long Millis { get; set; }
        public int ThreadID { get; set; }
        public long SequenceNumber { get; }
        public string SourceClassName { get; set; }
        public string SourceMethodName { get; set; }

        public void SetParameters(Java.Lang.Object[] parameters) { m_Parameters = parameters; }
        public Java.Lang.Object[] GetParameters() { return m_Parameters; }
    }

    public abstract class Formatter : Java.Lang.Object
    {
        public abstract string Format(LogRecord logRecord);
    }

    public class Handler : Java.Lang.Object
    {
        public Formatter Formatter { get; set; }
        public virtual void Publish(LogRecord record) { }
        public virtual void Close() { }
    }

    /// <summary>Appends the formatted records to a file (the pattern is used as the file's path).</summary>
    public class FileHandler : Handler
    {
        readonly string m_Path;

        public FileHandler(string pattern, int limit, int count, bool append)
        {
            m_Path = pattern;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_Path)));
            if (!append)
            {
                File.WriteAllText(m_Path, "");
            }
        }

        public override void Publish(LogRecord record)
        {
            lock (this)
            {
                File.AppendAllText(m_Path, Formatter.Format(record), Encoding.UTF8);
            }
        }
    }

    public class Logger : Java.Lang.Object
    {
        static readonly Dictionary<string, Logger> s_Loggers = new Dictionary<string, Logger>();
        readonly List<Handler> m_Handlers = new List<Handler>();

        public static Logger GetLogger(string name)
        {
            lock (s_Loggers)
            {
                Logger logger;
                if (!s_Loggers.TryGetValue(name ?? "", out logger))
                {
                    s_Loggers[name ?? ""] = logger = new Logger();
                }
                return logger;
            }
        }

        public void AddHandler(Handler handler) { m_Handlers.Add(handler); }
        public void RemoveHandler(Handler handler) { m_Handlers.Remove(handler); }

        public void Log(LogRecord record)
        {
            foreach (var handler in m_Handlers.ToArray())
            {
                handler.Publish(record);
            }
        }
    }
}
