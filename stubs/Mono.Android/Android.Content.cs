// Stand-in for the Android host (Mono.Android): Context and the shared preferences, which the device
// keeps in a file per name in its data folder, so that they are read back after they are reopened.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Android.Runtime;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        MultiProcess = 4,
    }

    public abstract partial class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string TelephonyService = "phone";
        public const string VibratorService = "vibrator";
        public const string AudioService = "audio";
        public const string AlarmService = "alarm";

        public virtual Context ApplicationContext { get { return Android.App.Application.Context; } }

        public virtual Android.Content.Res.Resources Resources { get { return Android.Content.Res.Resources.System; } }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new SharedPreferences(Path.Combine(Host.DataDir, "shared_prefs", name + ".json"));
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case TelephonyService: return new Android.Telephony.TelephonyManager();
                case VibratorService: return new Android.OS.Vibrator();
                case AudioService: return new Android.Media.AudioManager();
                case AlarmService: return new Android.App.AlarmManager();
                case NotificationService: return new Android.App.NotificationManager();
                default: return null;
            }
        }
    }

    public class ContextWrapper : Context
    {
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        bool Contains(string key);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    /// <summary>One preferences file: a JSON object of key to text; read on open, written on commit.</summary>
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly object s_Lock = new object();
        readonly string m_Path;
        readonly Dictionary<string, string> m_Values;
        readonly Dictionary<string, string> m_Changes = new Dictionary<string, string>();

        public SharedPreferences(string path)
        {
            m_Path = path;
            lock (s_Lock)
            {
                m_Values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
            }
        }

        T Get<T>(string key, T defValue, Func<string, T> parse)
        {
            string text;
            return m_Values.TryGetValue(key, out text) && text != null ? parse(text) : defValue;
        }

        public string GetString(string key, string defValue) { return Get(key, defValue, s => s); }
        public bool GetBoolean(string key, bool defValue) { return Get(key, defValue, bool.Parse); }
        public int GetInt(string key, int defValue) { return Get(key, defValue, s => int.Parse(s, CultureInfo.InvariantCulture)); }
        public long GetLong(string key, long defValue) { return Get(key, defValue, s => long.Parse(s, CultureInfo.InvariantCulture)); }
        public float GetFloat(string key, float defValue) { return Get(key, defValue, s => float.Parse(s, CultureInfo.InvariantCulture)); }
        public bool Contains(string key) { return m_Values.ContainsKey(key); }

        public ISharedPreferencesEditor Edit() { return this; }

        ISharedPreferencesEditor Put(string key, string text)
        {
            m_Changes[key] = text;
            return this;
        }

        public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
        public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value.ToString()); }
        public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value.ToString(CultureInfo.InvariantCulture)); }
        public ISharedPreferencesEditor PutLong(string key, long value) { return Put(key, value.ToString(CultureInfo.InvariantCulture)); }
        public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public ISharedPreferencesEditor Remove(string key) { return Put(key, null); }

        public bool Commit()
        {
            lock (s_Lock)
            {
                var stored = File.Exists(m_Path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(m_Path))
                    : new Dictionary<string, string>();
                foreach (var change in m_Changes)
                {
                    if (change.Value == null) stored.Remove(change.Key); else stored[change.Key] = change.Value;
                    if (change.Value == null) m_Values.Remove(change.Key); else m_Values[change.Key] = change.Value;
                }
                m_Changes.Clear();
                Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
                File.WriteAllText(m_Path, JsonSerializer.Serialize(stored));
            }
            return true;
        }

        public void Apply() { Commit(); }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public static readonly Resources System = new Resources();

        public string GetString(int id)
        {
            return Host.GetString(id);
        }

        /// <summary>The file of Resources/raw that the id names.</summary>
        public global::System.IO.Stream OpenRawResource(int id)
        {
            var name = Host.ResourceName("Raw", id);
            return global::System.IO.File.OpenRead(global::System.IO.Directory.GetFiles(global::System.IO.Path.Combine(Host.ResourcesDir, "raw"), name + ".*")[0]);
        }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
