// Stand-in: the phone that runs the WelvaFen app. It boots the app on the Android stand-in (Mono.Android):
// creates its [Application] and calls OnCreate, then plays what the user and the world do to the phone,
// one command a line from a script (or standard input): address book, call log, calendar, calls, ringer,
// battery, power, network, broadcasts, the clock; it prints what each did and, on "screen", what the phone
// showed. After each command it runs the work the app started (background work, main thread, due alarms).
//   dotnet run --project stubs/Device -- [--data DIR] [--logcat] [SCRIPT]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace WelvaFen.Device
{
    static class Program
    {
        const string PhoneState = "android.intent.action.PHONE_STATE";
        static int s_ShownSeen;

        static int Main(string[] args)
        {
            string data = null, script = null;
            bool logcat = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--logcat") logcat = true;
                else script = args[i];
            }
            data = Path.GetFullPath(data ?? Directory.CreateTempSubdirectory("welvafen-phone-").FullName);
            Directory.CreateDirectory(data);
            Boot(data, logcat);

            using (var input = script != null ? new StreamReader(script) : Console.In)
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) continue;
                    Console.WriteLine("> " + line);
                    var words = Split(line);
                    if (words[0] == "quit") break;
                    try
                    {
                        Run(words[0], words.Skip(1).ToArray());
                    }
                    catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
                    {
                        Console.WriteLine("error: " + (e is IndexOutOfRangeException ? "missing argument" : e.Message));
                    }
                    catch (Exception e)
                    {
                        Crash(e);
                    }
                    Settle();
                }
            }
            Host.LogCat?.Flush();
            return 0;
        }

        static void Boot(string data, bool logcat)
        {
            Host.DataDir = data;
            WelvaFen.DAL.WelvaFenDB.s_DBPath = Path.Combine(data, "WELVAFENdata.db3");
            Host.AppAssembly = typeof(WelvaFen.Resource).Assembly;
            Host.Screen = Console.Out;
            Host.LogCat = logcat ? Console.Error : new StreamWriter(Path.Combine(data, "logcat.txt"), true) { AutoFlush = true };
            Host.MainThreadId = Environment.CurrentManagedThreadId;
            Host.WaitsForThreadPool = true;

            // the manifest's application: the class with [Application] (found by the attribute's name)
            var appType = Host.AppAssembly.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t)
                && t.GetCustomAttributes(false).Any(a => a.GetType().Name == "ApplicationAttribute"));
            Console.WriteLine("boot: data " + data + ", application " + (appType != null ? appType.FullName : "(default)"));
            if (appType != null)
            {
                var ctor = appType.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .OrderBy(c => c.GetParameters().Length).First();
                var app = (Application)ctor.Invoke(ctor.GetParameters()
                    .Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
                Application.Context = app;
            }
            WelvaFen.Global.s_ApplicationContext = Application.Context;
            try
            {
                (Application.Context as Application)?.OnCreate();
            }
            catch (Exception e)
            {
                Crash(e);
            }
            Settle();
        }

        static void Run(string command, string[] a)
        {
            switch (command)
            {
                case "broadcast":
                    Broadcast(a[0], a.Skip(1).Select(kv => kv.Split(new[] { '=' }, 2)).Select(kv => new KeyValuePair<string, object>(kv[0], Value(kv.Length > 1 ? kv[1] : ""))).ToArray());
                    break;
                case "contact":
                    Console.WriteLine("contact " + DeviceData.AddContact(a[0], a.Skip(1).ToArray()) + ": " + a[0] + " " + string.Join(", ", a.Skip(1)));
                    break;
                case "calllog":
                    {
                        var type = a[1] == "in" ? Android.Provider.CallType.Incoming : a[1] == "out" ? Android.Provider.CallType.Outgoing
                            : a[1] == "missed" ? Android.Provider.CallType.Missed : throw new ArgumentException("in, out or missed");
                        var when = Host.Now.AddMinutes(-(a.Length > 2 ? double.Parse(a[2], CultureInfo.InvariantCulture) : 0));
                        var id = DeviceData.AddCall(a[0], type, when, type == Android.Provider.CallType.Missed ? 0 : 60);
                        Console.WriteLine("call log " + id + ": " + a[0] + " " + type.ToString().ToLowerInvariant() + " at " + when.ToString("yyyy-MM-dd HH:mm"));
                        break;
                    }
                case "calendar":
                    {
                        var account = Host.Accounts.Count > 0 ? Host.Accounts[0].Name : "owner@gmail.com";
                        Console.WriteLine("calendar " + DeviceData.AddCalendar(a[0], account) + ": " + a[0] + " (" + account + ")");
                        break;
                    }
                case "event":
                    {
                        var begin = Host.Now.AddMinutes(double.Parse(a[2], CultureInfo.InvariantCulture));
                        var end = begin.AddMinutes(double.Parse(a[3], CultureInfo.InvariantCulture));
                        var id = DeviceData.AddEvent(long.Parse(a[0], CultureInfo.InvariantCulture), a[1], begin, end);
                        Console.WriteLine("event " + id + ": " + a[1] + " " + begin.ToString("yyyy-MM-dd HH:mm") + " - " + end.ToString("HH:mm"));
                        break;
                    }
                case "call":
                    if (Host.CallState == Android.Telephony.CallState.Ringing)
                    {
                        Console.WriteLine("answered " + a[0]);
                    }
                    else
                    {
                        Console.WriteLine("calling " + a[0]);
                        Broadcast("android.intent.action.NEW_OUTGOING_CALL", Extra("android.intent.extra.PHONE_NUMBER", a[0]));
                        Settle();
                    }
                    Host.CallState = Android.Telephony.CallState.Offhook;
                    Broadcast(PhoneState, Extra("state", "OFFHOOK"), Extra("incoming_number", a[0]));
                    break;
                case "ring":
                    Host.CallState = Android.Telephony.CallState.Ringing;
                    Broadcast(PhoneState, Extra("state", "RINGING"), Extra("incoming_number", a[0]));
                    break;
                case "idle":
                    Host.CallState = Android.Telephony.CallState.Idle;
                    Broadcast(PhoneState, Extra("state", "IDLE"));
                    break;
                case "ringer":
                    Host.RingerMode = a[0] == "silent" ? Android.Media.RingerMode.Silent : a[0] == "vibrate" ? Android.Media.RingerMode.Vibrate
                        : a[0] == "normal" ? Android.Media.RingerMode.Normal : throw new ArgumentException("silent, vibrate or normal");
                    Broadcast("android.media.RINGER_MODE_CHANGED", Extra("android.media.EXTRA_RINGER_MODE", (int)Host.RingerMode));
                    break;
                case "battery":
                    Broadcast(OnOff(a, "low", "okay") ? "android.intent.action.BATTERY_LOW" : "android.intent.action.BATTERY_OKAY");
                    break;
                case "power":
                    Broadcast(OnOff(a, "on", "off") ? "android.intent.action.ACTION_POWER_CONNECTED" : "android.intent.action.ACTION_POWER_DISCONNECTED");
                    break;
                case "network":
                    Host.IsConnected = OnOff(a, "on", "off");
                    Broadcast("android.net.conn.CONNECTIVITY_CHANGE", Host.IsConnected ? new KeyValuePair<string, object>[0] : new[] { Extra("noConnectivity", true) });
                    break;
                case "shutdown":
                    Broadcast("android.intent.action.ACTION_SHUTDOWN");
                    break;
                case "boot":
                    Broadcast("android.intent.action.BOOT_COMPLETED");
                    break;
                case "upgrade":
                    Broadcast("android.intent.action.MY_PACKAGE_REPLACED");
                    break;
                case "wait":
                    Host.AdvanceClock(TimeSpan.FromSeconds(double.Parse(a[0], CultureInfo.InvariantCulture)), PrintAlarm);
                    Console.WriteLine("clock " + Host.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    break;
                case "screen":
                    Screen();
                    break;
                case "notifications":
                    Notifications();
                    break;
                case "push":
                    // a GCM message: its type (a PushMessageType name) and its data
                    Broadcast("com.google.android.c2dm.intent.RECEIVE", new[] { new KeyValuePair<string, object>("messagetype", a[0]) }
                        .Concat(a.Skip(1).Select(kv => kv.Split(new[] { '=' }, 2)).Select(kv => new KeyValuePair<string, object>(kv[0], kv.Length > 1 ? kv[1] : ""))).ToArray());
                    break;
                case "tap":
                    Tap(int.Parse(a[0], CultureInfo.InvariantCulture), a.Length > 1 ? a[1] : null);
                    break;
                case "prefs":
                    Prefs(a.Length > 0 ? a[0] : "welvaFen");
                    break;
                default:
                    Console.WriteLine("unknown command");
                    break;
            }
        }

        static KeyValuePair<string, object> Extra(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }

        /// <summary>true/false are booleans, whole numbers ints, anything else text.</summary>
        static object Value(string text)
        {
            int number;
            if (text == "true" || text == "false") return text == "true";
            if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number)) return number;
            return text;
        }

        static bool OnOff(string[] a, string yes, string no)
        {
            if (a.Length == 0 || (a[0] != yes && a[0] != no)) throw new ArgumentException(yes + " or " + no);
            return a[0] == yes;
        }

        static void Broadcast(string action, params KeyValuePair<string, object>[] extras)
        {
            var intent = new Intent(action);
            foreach (var extra in extras)
            {
                if (extra.Value is bool) intent.PutExtra(extra.Key, (bool)extra.Value);
                else if (extra.Value is int) intent.PutExtra(extra.Key, (int)extra.Value);
                else intent.PutExtra(extra.Key, (string)extra.Value);
            }
            var receivers = Host.ReceiverCount(intent);
            Application.Context.SendBroadcast(intent);
            Console.WriteLine("broadcast " + action + string.Concat(extras.Select(e => " " + e.Key + "=" + (e.Value is bool ? ((bool)e.Value ? "true" : "false") : e.Value)))
                + ": " + receivers + (receivers == 1 ? " receiver" : " receivers"));
        }

        /// <summary>Runs what the app started (background work, main thread's queue) and the alarms now due.</summary>
        static void Settle()
        {
            for (int crashes = 0; crashes < 50; crashes++)
            {
                try
                {
                    Host.AdvanceClock(TimeSpan.Zero, PrintAlarm);
                    return;
                }
                catch (Exception e)
                {
                    Crash(e);
                }
            }
            Console.WriteLine("the app keeps crashing: its queue is left as it is");
        }

        static void PrintAlarm(Host.Alarm alarm)
        {
            Console.WriteLine((alarm.Operation != null ? "alarm " : "timer ") + alarm);
        }

        /// <summary>An exception that would end the app on a phone: printed, logged in full, and the device goes on.</summary>
        static void Crash(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.WriteLine("crash: " + e.GetType().FullName + ": " + e.Message);
            Android.Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: " + e);
        }

        static void Screen()
        {
            List<string> lines;
            lock (Host.Shown)
            {
                lines = Host.Shown.Skip(s_ShownSeen).ToList();
                s_ShownSeen = Host.Shown.Count;
            }
            Console.WriteLine(lines.Count == 0 ? "screen: nothing new" : "screen:");
            foreach (var line in lines)
            {
                Console.WriteLine("  " + line);
            }
        }

        /// <summary>The notifications in the status bar, by id.</summary>
        static void Notifications()
        {
            List<KeyValuePair<int, Android.App.Notification>> items;
            lock (Host.Notifications)
            {
                items = Host.Notifications.ToList();
            }
            Console.WriteLine(items.Count == 0 ? "no notifications" : "notifications:");
            foreach (var item in items)
            {
                Console.WriteLine("  " + item.Key + ": " + item.Value);
            }
        }

        /// <summary>A tap on a notification (or on one of its buttons, by its view's id): its intent is sent.</summary>
        static void Tap(int id, string button)
        {
            Android.App.Notification notification;
            lock (Host.Notifications)
            {
                if (!Host.Notifications.TryGetValue(id, out notification))
                {
                    Console.WriteLine("error: no notification " + id);
                    return;
                }
            }
            Android.App.PendingIntent pendingIntent = notification.ContentIntent;
            if (button != null)
            {
                pendingIntent = new[] { notification.ContentView, notification.BigContentView }.Where(v => v != null)
                    .Select(v => v.Clicks.TryGetValue(button, out var click) ? click : null).FirstOrDefault(c => c != null);
            }
            if (pendingIntent == null)
            {
                Console.WriteLine("error: nothing to tap there");
                return;
            }
            if (button == null && notification.AutoCancel)
            {
                lock (Host.Notifications)
                {
                    Host.Notifications.Remove(id);
                }
            }
            Console.WriteLine("tap " + id + (button != null ? " " + button : "") + ": " + pendingIntent.Intent);
            pendingIntent.Send();
        }

        static void Prefs(string name)
        {
            var path = Path.Combine(Host.DataDir, "shared_prefs", name + ".json");
            if (!File.Exists(path))
            {
                Console.WriteLine("no preferences " + name);
                return;
            }
            var values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
            Console.WriteLine("prefs " + name + ":");
            foreach (var pair in values.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                Console.WriteLine("  " + pair.Key + " = " + pair.Value);
            }
        }

        /// <summary>Words split by blanks; "double quotes" keep blanks inside one word.</summary>
        static string[] Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(c); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words.ToArray();
        }
    }
}
