// Stand-in for the Android host (Mono.Android): the status bar. NotificationManager keeps what the app
// notifies (title, texts, the texts and buttons of its views, the intents of a tap, of a button and of a
// dismissal) in Host.Notifications, so that the device can print them and tap them; bitmaps, colours,
// lights and sounds are kept as plain values.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.App
{
    public enum NotificationPriority
    {
        Min = -2,
        Low = -1,
        Default = 0,
        High = 1,
        Max = 2,
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public List<string> Lines { get; } = new List<string>();
        public PendingIntent ContentIntent { get; set; }
        public PendingIntent DeleteIntent { get; set; }
        public bool AutoCancel { get; set; }
        public int Priority { get; set; }
        public Android.Widget.RemoteViews ContentView { get; set; }
        public Android.Widget.RemoteViews BigContentView { get; set; }

        /// <summary>The texts and buttons the user sees, in the order the app set them.</summary>
        public override string ToString()
        {
            var views = new[] { ContentView, BigContentView }.Where(v => v != null).ToList();
            var texts = views.SelectMany(v => v.Texts).Select(t => t.Key + ": " + t.Value).Distinct();
            var buttons = views.SelectMany(v => v.Clicks.Keys).Distinct();
            return (Title ?? "") + (string.IsNullOrEmpty(Text) ? "" : " - " + Text)
                + (Lines.Count > 0 ? " [" + string.Join("; ", Lines) + "]" : "")
                + (texts.Any() ? " {" + string.Join(", ", texts) + "}" : "")
                + (buttons.Any() ? " buttons: " + string.Join(", ", buttons) : "");
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification)
        {
            lock (Host.Notifications)
            {
                Host.Notifications[id] = notification;
            }
            Host.Show("notification " + id + ": " + notification);
        }

        public void Cancel(int id)
        {
            lock (Host.Notifications)
            {
                Host.Notifications.Remove(id);
            }
        }

        public void CancelAll()
        {
            lock (Host.Notifications)
            {
                Host.Notifications.Clear();
            }
        }
    }
}

namespace Android.Support.V4.App
{
    public class NotificationCompat
    {
        public class InboxStyle : Java.Lang.Object
        {
            internal string Title;
            internal readonly List<string> Lines = new List<string>();

            public InboxStyle SetBigContentTitle(string title) { Title = title; return this; }
            public InboxStyle AddLine(string line) { Lines.Add(line); return this; }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification m_Notification = new Android.App.Notification();

            public Builder(Android.Content.Context context) { }

            public Builder SetContentTitle(string title) { m_Notification.Title = title; return this; }
            public Builder SetContentText(string text) { m_Notification.Text = text; return this; }
            public Builder SetContentIntent(Android.App.PendingIntent intent) { m_Notification.ContentIntent = intent; return this; }
            public Builder SetDeleteIntent(Android.App.PendingIntent intent) { m_Notification.DeleteIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) { m_Notification.AutoCancel = autoCancel; return this; }
            public Builder SetPriority(int priority) { m_Notification.Priority = priority; return this; }
            public Builder SetSmallIcon(int icon) { return this; }
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) { return this; }
            public Builder SetSound(Android.Net.Uri sound) { return this; }
            public Builder SetVibrate(long[] pattern) { return this; }
            public Builder SetLights(int argb, int onMs, int offMs) { return this; }
            public Builder SetContent(Android.Widget.RemoteViews views) { m_Notification.ContentView = views; return this; }

            public Builder SetStyle(InboxStyle style)
            {
                m_Notification.Title = style.Title ?? m_Notification.Title;
                m_Notification.Lines.AddRange(style.Lines);
                return this;
            }

            public Android.App.Notification Build() { return m_Notification; }
        }
    }

    /// <summary>The back stack a notification's tap opens: its last intent is what the tap starts.</summary>
    public class TaskStackBuilder : Java.Lang.Object
    {
        readonly List<Android.Content.Intent> m_Intents = new List<Android.Content.Intent>();
        Android.Content.Context m_Context;

        public static TaskStackBuilder Create(Android.Content.Context context) { return new TaskStackBuilder { m_Context = context }; }

        public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass) { return this; }
        public TaskStackBuilder AddNextIntent(Android.Content.Intent nextIntent) { m_Intents.Add(nextIntent); return this; }

        public Android.App.PendingIntent GetPendingIntent(int requestCode, int flags)
        {
            return Android.App.PendingIntent.GetActivity(m_Context, requestCode, m_Intents.Last(), (Android.App.PendingIntentFlags)flags);
        }
    }
}

namespace Android.Widget
{
    /// <summary>The views of a notification, by the names of their ids: the texts set on them and what a tap on them sends.</summary>
    public class RemoteViews : Java.Lang.Object
    {
        public RemoteViews(string packageName, int layoutId)
        {
            Layout = Host.ResourceName("Layout", layoutId);
        }

        public string Layout { get; }
        public Dictionary<string, string> Texts { get; } = new Dictionary<string, string>();
        public Dictionary<string, Android.App.PendingIntent> Clicks { get; } = new Dictionary<string, Android.App.PendingIntent>();
        public HashSet<string> Hidden { get; } = new HashSet<string>();

        public void SetTextViewText(int viewId, string text) { Texts[Host.ResourceName("Id", viewId)] = text; }
        public void SetOnClickPendingIntent(int viewId, Android.App.PendingIntent pendingIntent) { Clicks[Host.ResourceName("Id", viewId)] = pendingIntent; }
        public void SetImageViewBitmap(int viewId, Android.Graphics.Bitmap bitmap) { }
        public void SetImageViewResource(int viewId, int srcId) { }

        public void SetViewVisibility(int viewId, Android.Views.ViewStates visibility)
        {
            var name = Host.ResourceName("Id", viewId);
            if (visibility == Android.Views.ViewStates.Visible) Hidden.Remove(name); else Hidden.Add(name);
            if (visibility != Android.Views.ViewStates.Visible) Clicks.Remove(name);
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int m_Argb;

        public Color(int r, int g, int b, int a) { m_Argb = (a << 24) | (r << 16) | (g << 8) | b; }

        public static explicit operator int(Color color) { return color.m_Argb; }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal string Source;
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeStream(System.IO.Stream stream) { return new Bitmap { Source = "stream" }; }
        public static Bitmap DecodeResource(Android.Content.Res.Resources resources, int id) { return new Bitmap { Source = Host.ResourceName("Drawable", id) }; }
    }
}

namespace Android.OS
{
    public enum WakeLockFlags { Partial = 1 }

    /// <summary>The device never sleeps: a wake lock only counts its holders.</summary>
    public class PowerManager : Java.Lang.Object
    {
        public static PowerManager FromContext(Android.Content.Context context) { return new PowerManager(); }

        public WakeLock NewWakeLock(WakeLockFlags flags, string tag) { return new WakeLock(); }

        public class WakeLock : Java.Lang.Object
        {
            int m_Count;
            public void Acquire() { System.Threading.Interlocked.Increment(ref m_Count); }
            public void Release() { System.Threading.Interlocked.Decrement(ref m_Count); }
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 268435456,
        ClearTop = 67108864,
        IncludeStoppedPackages = 32,
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public abstract partial class Context
    {
        public const string NotificationService = "notification";
    }

    public partial class Intent
    {
        public ActivityFlags Flags { get; set; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetClass(Context context, Type type) { Component = type; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { ExtrasMap[name] = value; return this; }
        public Intent PutStringArrayListExtra(string name, System.Collections.Generic.IList<string> value) { ExtrasMap[name] = value; return this; }
        public System.Collections.Generic.IList<string> GetStringArrayListExtra(string name) { object value; return ExtrasMap.TryGetValue(name, out value) ? value as System.Collections.Generic.IList<string> : null; }
    }

    public abstract partial class BroadcastReceiver
    {
        public void SetResult(Result code, string data, Android.OS.Bundle extras) { }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Java.Lang
{
    public partial class Class
    {
        public static Class FromType(System.Type type) { return new Class(type); }
    }
}

namespace Android.Runtime
{
    public static partial class Host
    {
        /// <summary>The notifications in the status bar, by id.</summary>
        public static readonly SortedDictionary<int, Android.App.Notification> Notifications = new SortedDictionary<int, Android.App.Notification>();
    }
}
