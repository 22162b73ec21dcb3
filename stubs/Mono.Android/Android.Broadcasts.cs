// Stand-in for the Android host (Mono.Android): broadcasts and receivers, activities started for other apps,
// and toasts. A broadcast reaches the receivers that the app declares with [BroadcastReceiver] and
// [IntentFilter] (found in the app's assembly, as the Xamarin build finds them for the manifest) and those
// registered in code; each receiver runs on the main thread's queue, as on a phone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
    }

    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> m_Actions = new List<string>();

        public IntentFilter() { }

        public IntentFilter(string action)
        {
            m_Actions.Add(action);
        }

        public void AddAction(string action) { m_Actions.Add(action); }

        public bool HasAction(string action) { return m_Actions.Contains(action); }
    }

    public abstract partial class Context
    {
        public virtual void SendBroadcast(Intent intent)
        {
            Host.SendBroadcast(this, intent);
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Host.RegisterReceiver(this, receiver, filter);
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            Host.UnregisterReceiver(receiver);
        }

        public virtual void StartActivity(Intent intent)
        {
            Host.StartActivity(this, intent);
        }
    }

    public partial class Intent
    {
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public string Package { get; set; }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent PutExtra(string name, string[] value) { ExtrasMap[name] = value; return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent("android.intent.action.CHOOSER").PutExtra("android.intent.extra.TITLE", title).PutExtra("android.intent.extra.INTENT", target.ToString());
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public int Priority { get; set; }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        string m_Text;

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
        {
            return new Toast { m_Text = text };
        }

        public static Toast MakeText(Android.Content.Context context, int resId, ToastLength duration)
        {
            return new Toast { m_Text = context.GetString(resId) };
        }

        public void Show()
        {
            Host.Show("toast: " + m_Text);
        }
    }
}

namespace Android.Runtime
{
    public static partial class Host
    {
        static readonly List<Tuple<Android.Content.Context, Android.Content.BroadcastReceiver, Android.Content.IntentFilter>> s_Receivers =
            new List<Tuple<Android.Content.Context, Android.Content.BroadcastReceiver, Android.Content.IntentFilter>>();

        /// <summary>The app's assembly, whose components make the manifest.</summary>
        public static Assembly AppAssembly;

        /// <summary>What the phone showed or did for the user (toasts, activities of other apps, notifications), in order.</summary>
        public static readonly List<string> Shown = new List<string>();

        /// <summary>Where the device prints what the phone shows; null keeps it quiet.</summary>
        public static System.IO.TextWriter Screen;

        public static void Show(string line)
        {
            lock (Shown)
            {
                Shown.Add(line);
            }
            Screen?.WriteLine(line);
        }

        public static void RegisterReceiver(Android.Content.Context context, Android.Content.BroadcastReceiver receiver, Android.Content.IntentFilter filter)
        {
            lock (s_Receivers)
            {
                s_Receivers.Add(Tuple.Create(context, receiver, filter));
            }
        }

        public static void UnregisterReceiver(Android.Content.BroadcastReceiver receiver)
        {
            lock (s_Receivers)
            {
                s_Receivers.RemoveAll(r => r.Item2 == receiver);
            }
        }

        /// <summary>The manifest's receivers of an action.</summary>
        public static IEnumerable<Type> ManifestReceivers(string action)
        {
            return (AppAssembly ?? FindResourceType()?.Assembly)?.GetTypes()
                .Where(t => t.GetCustomAttribute<Android.Content.BroadcastReceiverAttribute>() != null
                    && t.GetCustomAttributes<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                ?? Enumerable.Empty<Type>();
        }

        public static void SendBroadcast(Android.Content.Context context, Android.Content.Intent intent)
        {
            Android.Util.Log.Info("Host", "broadcast " + intent);
            var targets = new List<Tuple<Android.Content.Context, Android.Content.BroadcastReceiver>>();
            if (intent.Component != null)
            {
                targets.Add(Tuple.Create(Android.App.Application.Context, (Android.Content.BroadcastReceiver)Activator.CreateInstance(intent.Component, true)));
            }
            else
            {
                foreach (var type in ManifestReceivers(intent.Action))
                {
                    targets.Add(Tuple.Create(Android.App.Application.Context, (Android.Content.BroadcastReceiver)Activator.CreateInstance(type, true)));
                }
                lock (s_Receivers)
                {
                    targets.AddRange(s_Receivers.Where(r => r.Item3.HasAction(intent.Action)).Select(r => Tuple.Create(r.Item1, r.Item2)));
                }
            }
            foreach (var target in targets)
            {
                PostToMainThread(() => target.Item2.OnReceive(target.Item1, intent));
            }
        }

        /// <summary>An activity of another app (dialer, messages, share): the phone shows what it was asked.</summary>
        public static void StartActivity(Android.Content.Context context, Android.Content.Intent intent)
        {
            Show("activity: " + (intent.Action ?? intent.Component?.Name) + (intent.Data != null ? " " + intent.Data : ""));
        }
    }
}
