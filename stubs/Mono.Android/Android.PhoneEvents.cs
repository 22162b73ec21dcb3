// Stand-in for the Android host (Mono.Android): the system broadcasts the phone sends (their actions and
// extras), the package's own information and audio focus, answering what the device (Host) was told.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    public partial class Intent
    {
        public const string ActionBatteryLow = "android.intent.action.BATTERY_LOW";
        public const string ActionBatteryOkay = "android.intent.action.BATTERY_OKAY";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionMyPackageReplaced = "android.intent.action.MY_PACKAGE_REPLACED";
        public const string ActionNewOutgoingCall = "android.intent.action.NEW_OUTGOING_CALL";
        public const string ActionPowerConnected = "android.intent.action.ACTION_POWER_CONNECTED";
        public const string ActionPowerDisconnected = "android.intent.action.ACTION_POWER_DISCONNECTED";
        public const string ActionShutdown = "android.intent.action.ACTION_SHUTDOWN";
        public const string ActionTimezoneChanged = "android.intent.action.TIMEZONE_CHANGED";
    }

    public abstract partial class Context
    {
        public virtual string PackageName { get { return "com.welvafen.android"; } }

        public virtual Android.Content.PM.PackageManager PackageManager { get { return new Android.Content.PM.PackageManager(); } }
    }
}

namespace Android.Content.PM
{
    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
    }

    /// <summary>The installed app's version is the one the device was given (Host.VersionCode).</summary>
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            return new PackageInfo { VersionCode = Host.VersionCode, VersionName = "1." + Host.VersionCode };
        }
    }
}

namespace Android.Telephony
{
    public partial class TelephonyManager
    {
        public const string ActionPhoneStateChanged = "android.intent.action.PHONE_STATE";
        public const string ExtraState = "state";
        public const string ExtraIncomingNumber = "incoming_number";
        public const string ExtraStateIdle = "IDLE";
        public const string ExtraStateRinging = "RINGING";
        public const string ExtraStateOffhook = "OFFHOOK";
    }
}

namespace Android.Net
{
    public partial class ConnectivityManager
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
    }
}

namespace Android.Media
{
    public enum AudioFocus
    {
        Gain = 1,
        GainTransient = 2,
        GainTransientMayDuck = 3,
        Loss = -1,
        LossTransient = -2,
        LossTransientCanDuck = -3,
    }

    public enum AudioFocusRequest
    {
        Failed = 0,
        Granted = 1,
    }

    public enum Stream
    {
        VoiceCall = 0,
        Ring = 2,
        Music = 3,
    }

    public partial class AudioManager
    {
        public const string RingerModeChangedAction = "android.media.RINGER_MODE_CHANGED";

        public interface IOnAudioFocusChangeListener
        {
            void OnAudioFocusChange(AudioFocus focusChange);
        }

        public AudioFocusRequest RequestAudioFocus(IOnAudioFocusChangeListener listener, Stream streamType, AudioFocus durationHint)
        {
            lock (Host.AudioFocusListeners)
            {
                Host.AudioFocusListeners.Remove(listener);
                Host.AudioFocusListeners.Add(listener);
            }
            return AudioFocusRequest.Granted;
        }

        public AudioFocusRequest AbandonAudioFocus(IOnAudioFocusChangeListener listener)
        {
            lock (Host.AudioFocusListeners)
            {
                Host.AudioFocusListeners.Remove(listener);
            }
            return AudioFocusRequest.Granted;
        }

        public bool IsMusicActive { get { return Host.IsMusicActive; } }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static partial class Host
    {
        /// <summary>The version of the app installed on the device.</summary>
        public static int VersionCode = 1;

        public static bool IsMusicActive;

        public static readonly List<Android.Media.AudioManager.IOnAudioFocusChangeListener> AudioFocusListeners = new List<Android.Media.AudioManager.IOnAudioFocusChangeListener>();

        /// <summary>Another app (a VoIP call, music) takes or gives back the audio: the holders of the focus are told, each on a thread of its own.</summary>
        public static void ChangeAudioFocus(Android.Media.AudioFocus focusChange)
        {
            Android.Media.AudioManager.IOnAudioFocusChangeListener[] listeners;
            lock (AudioFocusListeners)
            {
                listeners = AudioFocusListeners.ToArray();
            }
            foreach (var listener in listeners)
            {
                RunInBackground(() => listener.OnAudioFocusChange(focusChange));
            }
        }
    }
}

namespace Java.Util
{
    public partial class HashMap : Java.Lang.Object
    {
        readonly Dictionary<object, object> m_Map = new Dictionary<object, object>();

        public void Put(object key, object value) { m_Map[key] = value; }
        public bool ContainsKey(object key) { return m_Map.ContainsKey(key); }
        public object Get(object key) { object value; return m_Map.TryGetValue(key, out value) ? value : null; }
        public int Size() { return m_Map.Count; }
    }
}

namespace Android.Media
{
    public enum Mode
    {
        Normal = 0,
        Ringtone = 1,
        InCall = 2,
        InCommunication = 3,
    }

    public partial class AudioManager
    {
        /// <summary>What the audio is used for: a VoIP call of another app sets InCommunication (Host.AudioMode).</summary>
        public Mode Mode { get { return Host.AudioMode; } }
    }

    public enum AudioSource { VoiceCommunication = 7 }
    public enum OutputFormat { Default = 0 }
    public enum AudioEncoder { Default = 0 }

    /// <summary>A recorder that can only find out whether the microphone is free (Host.IsMicrophoneBusy).</summary>
    public class MediaRecorder : Java.Lang.Object
    {
        public void SetAudioSource(AudioSource source) { }
        public void SetOutputFormat(OutputFormat format) { }
        public void SetAudioEncoder(AudioEncoder encoder) { }
        public void SetOutputFile(string path) { }

        public void Prepare()
        {
            if (Host.IsMicrophoneBusy)
            {
                throw new Java.IO.IOException("the microphone is in use");
            }
        }

        public void Release() { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public virtual Java.IO.File CacheDir
        {
            get
            {
                var dir = System.IO.Path.Combine(Host.DataDir, "cache");
                System.IO.Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }
    }

    public partial class Intent
    {
        public Intent(Context context, Java.Lang.Class cls) : this(context, cls.Type)
        {
        }

        public Intent SetAction(string action) { Action = action; return this; }
    }
}

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728,
        CancelCurrent = 268435456,
        OneShot = 1073741824,
    }

    public partial class Service
    {
        public Application Application { get { return (Application)Application.Context; } }
    }
}

namespace Java.Lang
{
    public partial class Object
    {
        /// <summary>The object's class, as java's getClass().</summary>
        public Class Class { get { return new Class(GetType()); } }
    }

    public partial class Class : Object
    {
        public Class(System.Type type) { Type = type; }

        public System.Type Type { get; }
    }

    public class StringBuffer : Object
    {
        readonly System.Text.StringBuilder m_Builder = new System.Text.StringBuilder();

        public StringBuffer Append(char[] chars) { m_Builder.Append(chars); return this; }
        public StringBuffer Append(string text) { m_Builder.Append(text); return this; }

        public override string ToString() { return m_Builder.ToString(); }
    }

    public static class Character
    {
        public static char[] ToChars(int codePoint) { return char.ConvertFromUtf32(codePoint).ToCharArray(); }
    }
}

namespace Java.Util
{
    public class ArrayList : Java.Lang.Object
    {
        readonly List<object> m_List = new List<object>();

        public bool Add(object item) { m_List.Add(item); return true; }
        public object Get(int index) { return m_List[index]; }
        public int Size() { return m_List.Count; }
    }

    public partial class HashMap
    {
        public bool ContainsValue(object value) { return m_Map.ContainsValue(value); }
    }

    public partial class TimeZone
    {
        /// <summary>The offset of the device's time zone from UTC, in milliseconds, without daylight saving.</summary>
        public int RawOffset { get { return (int)System.TimeZoneInfo.Local.BaseUtcOffset.TotalMilliseconds; } }
    }
}

namespace Java.Util.Concurrent
{
    public enum TimeUnit
    {
        Milliseconds,
        Seconds,
        Minutes,
    }

    public interface IScheduledExecutorService : IExecutorService
    {
        void Schedule(Java.Lang.IRunnable command, long delay, TimeUnit unit);
    }

    public static partial class Executors
    {
        class Scheduler : Java.Lang.Object, IScheduledExecutorService
        {
            public void Execute(Java.Lang.IRunnable command) { Host.RunInBackground(command.Run); }
            public void Shutdown() { }

            /// <summary>Runs the command when the device's clock has moved on by the delay.</summary>
            public void Schedule(Java.Lang.IRunnable command, long delay, TimeUnit unit)
            {
                long millis = unit == TimeUnit.Minutes ? delay * 60000 : unit == TimeUnit.Seconds ? delay * 1000 : delay;
                Host.RunAt(Host.NowMillis + millis, command.Run);
            }
        }

        public static IScheduledExecutorService NewSingleThreadScheduledExecutor()
        {
            return new Scheduler();
        }
    }
}

namespace Android.Runtime
{
    public static partial class Host
    {
        public static Android.Media.Mode AudioMode = Android.Media.Mode.Normal;
        public static bool IsMicrophoneBusy;
    }
}
