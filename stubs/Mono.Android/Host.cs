// Stand-in for the Android host (Mono.Android): the phone that runs the app. It holds what the device
// was told (its data folder, connectivity, call state, SIM) and finds the app's resources; the device
// program (stubs/Device) and the tests set it up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Runtime
{
    public static partial class Host
    {
        static string s_DataDir;

        /// <summary>The app's private folder on this device (shared preferences, files, logs).</summary>
        public static string DataDir
        {
            get { return s_DataDir ?? (s_DataDir = Path.Combine(Path.GetTempPath(), "welvafen-device")); }
            set { s_DataDir = value; }
        }

        public static bool IsConnected = true;
        public static Android.Telephony.CallState CallState = Android.Telephony.CallState.Idle;
        public static string SimSerialNumber = "8997201000000000001";
        public static string Line1Number = "";
        public static string SimCountryIso = "us";
        public static Android.Media.RingerMode RingerMode = Android.Media.RingerMode.Normal;
        public static readonly List<Android.Accounts.Account> Accounts = new List<Android.Accounts.Account>();

        /// <summary>Where Android's log (logcat) goes; null keeps it quiet.</summary>
        public static TextWriter LogCat;

        /// <summary>The app's generated resource class (WelvaFen.Resource).</summary>
        public static Type ResourceType;

        static Dictionary<string, string> s_Strings;
        static readonly List<System.Threading.Tasks.Task> s_Background = new List<System.Threading.Tasks.Task>();
        static readonly Dictionary<Type, Android.App.Service> s_Services = new Dictionary<Type, Android.App.Service>();

        /// <summary>The main (UI) thread of the app, once the device has booted; -1 before.</summary>
        public static int MainThreadId = -1;

        static readonly Queue<Action> s_MainQueue = new Queue<Action>();

        /// <summary>Queues work for the app's main thread; the device runs it (RunMainQueue).</summary>
        public static void PostToMainThread(Action work)
        {
            lock (s_MainQueue)
            {
                s_MainQueue.Enqueue(work);
            }
        }

        /// <summary>Runs the main thread's queue until it is empty, on the calling thread as the main thread.</summary>
        public static void RunMainQueue()
        {
            MainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            while (true)
            {
                Action work;
                lock (s_MainQueue)
                {
                    if (s_MainQueue.Count == 0)
                    {
                        return;
                    }
                    work = s_MainQueue.Dequeue();
                }
                work();
            }
        }

        public static void RunInBackground(Action work)
        {
            lock (s_Background)
            {
                s_Background.Add(System.Threading.Tasks.Task.Run(work));
            }
        }

        /// <summary>Waits until the work that services and threads started has ended (its faults are logged).</summary>
        public static void WaitForBackgroundWork()
        {
            while (true)
            {
                System.Threading.Tasks.Task[] pending;
                lock (s_Background)
                {
                    pending = s_Background.ToArray();
                    s_Background.Clear();
                }
                if (pending.Length == 0)
                {
                    return;
                }
                foreach (var task in pending)
                {
                    try
                    {
                        task.Wait();
                    }
                    catch (AggregateException ex)
                    {
                        Android.Util.Log.Error("Host", "background work failed: " + ex.InnerException);
                    }
                }
            }
        }

        public static Android.Content.ComponentName StartService(Android.Content.Context context, Android.Content.Intent intent)
        {
            Android.App.Service service;
            lock (s_Services)
            {
                if (!s_Services.TryGetValue(intent.Component, out service))
                {
                    service = (Android.App.Service)Activator.CreateInstance(intent.Component, true);
                    s_Services[intent.Component] = service;
                    service.OnCreate();
                }
            }
            Android.Util.Log.Info("Host", "start service " + intent.Component.Name);
            service.OnStartCommand(intent, Android.App.StartCommandFlags.None, 1);
            return new Android.Content.ComponentName(intent.Component.FullName);
        }

        public static bool StopService(Type type)
        {
            Android.App.Service service;
            lock (s_Services)
            {
                if (!s_Services.TryGetValue(type, out service))
                {
                    return false;
                }
                s_Services.Remove(type);
            }
            service.OnDestroy();
            return true;
        }

        public static void StopService(Android.App.Service service)
        {
            StopService(service.GetType());
        }

        public static Type FindResourceType()
        {
            return ResourceType ?? (ResourceType = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("WelvaFen.Resource", false)).FirstOrDefault(t => t != null));
        }

        /// <summary>The name of a resource id of the given kind ("String", "Layout", "Id", ...).</summary>
        public static string ResourceName(string kind, int id)
        {
            var nested = FindResourceType()?.GetNestedType(kind);
            var field = nested?.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => (int)f.GetValue(null) == id);
            if (field == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException(kind + " resource 0x" + id.ToString("x"));
            }
            return field.Name;
        }

        public static string ResourcesDir
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static string GetString(int id)
        {
            if (s_Strings == null)
            {
                s_Strings = new Dictionary<string, string>();
                foreach (var file in Directory.GetFiles(Path.Combine(ResourcesDir, "values"), "*.xml"))
                {
                    foreach (var element in XDocument.Load(file).Root.Elements("string"))
                    {
                        s_Strings[(string)element.Attribute("name")] = element.Value.Replace("\\'", "'").Replace("\\n", "\n");
                    }
                }
            }
            return s_Strings[ResourceName("String", id)];
        }
    }
}
