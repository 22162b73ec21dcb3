// Stand-in for the Android host (Mono.Android): logging, text helpers, telephony and connectivity,
// answering what the device (Android.Runtime.Host) was told.
using System;
using Android.Runtime;

namespace Android.Util
{
    public static class Log
    {
        static void Write(string level, string tag, string message, object[] args)
        {
            var writer = Host.LogCat;
            if (writer == null)
            {
                return;
            }
            if (args != null && args.Length > 0)
            {
                message += " " + string.Join(" ", Array.ConvertAll(args, a => a?.ToString()));
            }
            lock (writer)
            {
                writer.WriteLine(level + "/" + tag + ": " + message);
            }
        }

        public static void Verbose(string tag, string message, params object[] args) { Write("V", tag, message, args); }
        public static void Debug(string tag, string message, params object[] args) { Write("D", tag, message, args); }
        public static void Info(string tag, string message, params object[] args) { Write("I", tag, message, args); }
        public static void Warn(string tag, string message, params object[] args) { Write("W", tag, message, args); }
        public static void Error(string tag, string message, params object[] args) { Write("E", tag, message, args); }
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        public static bool IsEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        public static Java.Text.DateFormat GetTimeFormat(Android.Content.Context context)
        {
            return new Java.Text.SimpleDateFormat("HH:mm");
        }

        /// <summary>Formats a time in milliseconds with java's pattern letters.</summary>
        public static string Format(string format, long inTimeInMillis)
        {
            return new Java.Text.SimpleDateFormat(format).Format(new Java.Util.Date(inTimeInMillis));
        }

        public static Java.Text.DateFormat GetDateFormat(Android.Content.Context context)
        {
            return new Java.Text.SimpleDateFormat("dd/MM/yyyy");
        }
    }

    public class Time : Java.Lang.Object
    {
        DateTime m_Local;

        public void SetToNow()
        {
            m_Local = Host.Now;
        }

        /// <summary>The time in milliseconds since 1970.</summary>
        public long ToMillis(bool ignoreDst)
        {
            return new DateTimeOffset(m_Local).ToUnixTimeMilliseconds();
        }

        public void Set(long millis)
        {
            m_Local = DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime;
        }

        /// <summary>strftime: %D is mm/dd/yy, %T is HH:MM:SS.</summary>
        public string Format(string format)
        {
            return format.Replace("%D", m_Local.ToString("MM/dd/yy")).Replace("%T", m_Local.ToString("HH:mm:ss"));
        }
    }
}

namespace Android.Telephony
{
    public enum CallState
    {
        Idle = 0,
        Ringing = 1,
        Offhook = 2,
    }

    public partial class TelephonyManager : Java.Lang.Object
    {
        public CallState CallState { get { return Host.CallState; } }
        public string SimSerialNumber { get { return Host.SimSerialNumber; } }
        public string Line1Number { get { return Host.Line1Number; } }
        public string SimCountryIso { get { return Host.SimCountryIso; } }
    }
}

namespace Android.Net
{
    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; set; }
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo
        {
            get { return Host.IsConnected ? new NetworkInfo { IsConnected = true } : null; }
        }
    }
}

namespace Android.OS
{
    public class Looper : Java.Lang.Object
    {
        public static readonly Looper MainLooper = new Looper();

        /// <summary>The main looper on the app's main thread; none on other threads.</summary>
        public static Looper MyLooper()
        {
            return System.Threading.Thread.CurrentThread.ManagedThreadId == Host.MainThreadId ? MainLooper : null;
        }
    }
}
