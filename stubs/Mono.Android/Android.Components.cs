// Stand-in for the Android host (Mono.Android): intents, the component attributes that the manifest is
// made from, and services: StartService creates the service and calls its lifecycle; an IntentService
// handles each intent on its worker thread, and the device waits for that work (Host.WaitForBackgroundWork).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    public partial class Service : Android.Content.ContextWrapper
    {
        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Android.Content.Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy() { }

        public virtual Android.OS.IBinder OnBind(Android.Content.Intent intent)
        {
            return null;
        }

        public void StopSelf()
        {
            Host.StopService(this);
        }
    }

    public abstract class IntentService : Service
    {
        protected IntentService() { }
        protected IntentService(string name) { }

        protected abstract void OnHandleIntent(Android.Content.Intent intent);

        public override StartCommandResult OnStartCommand(Android.Content.Intent intent, StartCommandFlags flags, int startId)
        {
            Host.RunInBackground(() =>
            {
                lock (this)
                {
                    OnHandleIntent(intent);
                }
                // an intent service stops when it has handled its intents
                StopSelf();
            });
            return StartCommandResult.NotSticky;
        }
    }

    /// <summary>An intent that another party (the notification bar, the alarm clock) sends later for the app.</summary>
    public class PendingIntent : Java.Lang.Object
    {
        enum Kind { Activity, Service, Broadcast }

        readonly Kind m_Kind;
        readonly Android.Content.Context m_Context;

        PendingIntent(Kind kind, Android.Content.Context context, Android.Content.Intent intent, int requestCode)
        {
            m_Kind = kind;
            RequestCode = requestCode;
            m_Context = context;
            Intent = intent;
        }

        public Android.Content.Intent Intent { get; }

        public int RequestCode { get; }

        /// <summary>Two pending intents are the same when they would send the same intent (as Android's filterEquals).</summary>
        public override bool Equals(object obj)
        {
            var other = obj as PendingIntent;
            return other != null && other.m_Kind == m_Kind && other.RequestCode == RequestCode && other.Intent.Action == Intent.Action
                && other.Intent.Component == Intent.Component && Equals(other.Intent.Data?.ToString(), Intent.Data?.ToString()) && other.Intent.Type == Intent.Type;
        }

        public override int GetHashCode()
        {
            return (Intent.Action ?? "").GetHashCode() ^ RequestCode;
        }

        public static PendingIntent GetActivity(Android.Content.Context context, int requestCode, Android.Content.Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(Kind.Activity, context, intent, requestCode);
        }

        public static PendingIntent GetService(Android.Content.Context context, int requestCode, Android.Content.Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(Kind.Service, context, intent, requestCode);
        }

        public static PendingIntent GetBroadcast(Android.Content.Context context, int requestCode, Android.Content.Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(Kind.Broadcast, context, intent, requestCode);
        }

        public void Send()
        {
            Android.Util.Log.Info("PendingIntent", "send " + m_Kind + " " + Intent);
            if (m_Kind == Kind.Service)
            {
                m_Context.StartService(Intent);
            }
            else if (m_Kind == Kind.Broadcast)
            {
                Host.SendBroadcast(m_Context, Intent);
            }
            else
            {
                m_Context.StartActivity(Intent);
            }
        }
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        None = 0,
        Redelivery = 1,
        Retry = 2,
    }
}

namespace Android.Content
{
    public partial class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> m_Extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        /// <summary>The component class the intent is addressed to, if any.</summary>
        public Type Component { get; set; }

        public IDictionary<string, object> ExtrasMap { get { return m_Extras; } }

        Intent Put(string name, object value)
        {
            m_Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value) { return Put(name, value); }
        public Intent PutExtra(string name, bool value) { return Put(name, value); }
        public Intent PutExtra(string name, int value) { return Put(name, value); }
        public Intent PutExtra(string name, long value) { return Put(name, value); }
        public Intent PutExtra(string name, double value) { return Put(name, value); }

        T Get<T>(string name, T defaultValue)
        {
            object value;
            return m_Extras.TryGetValue(name, out value) && value is T ? (T)value : defaultValue;
        }

        public string GetStringExtra(string name) { return Get<string>(name, null); }
        public bool GetBooleanExtra(string name, bool defaultValue) { return Get(name, defaultValue); }
        public int GetIntExtra(string name, int defaultValue) { return Get(name, defaultValue); }
        public long GetLongExtra(string name, long defaultValue) { return Get(name, defaultValue); }
        public double GetDoubleExtra(string name, double defaultValue) { return Get(name, defaultValue); }
        public bool HasExtra(string name) { return m_Extras.ContainsKey(name); }

        public override string ToString()
        {
            return "Intent { " + (Action ?? Component?.Name) + " }";
        }
    }

    public abstract partial class Context
    {
        public virtual ComponentName StartService(Intent service)
        {
            return Host.StartService(this, service);
        }

        public virtual bool StopService(Intent service)
        {
            return Host.StopService(service.Component);
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
    }
}
