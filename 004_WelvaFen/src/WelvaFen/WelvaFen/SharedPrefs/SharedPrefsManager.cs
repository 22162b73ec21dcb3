/*
 * Stores and reads typed values in the single SharedPreferences file "welvaFen", opened in
 * multi-process mode on the application context in every call. Each save opens an editor, writes
 * one key and commits it synchronously, so the value is on disk when the method returns. Strings,
 * ints, longs, booleans and floats map to native preference types, while DateTime goes through its
 * tick count, objects through JSON text, and doubles through float. A value must be read with the
 * getter that matches the type it was saved as.
 */
using Android.App;
using Android.Content;
using Android.Preferences;
using Java.Util;
using Newtonsoft.Json;
using System;

namespace WelvaFen
{
    public class SharedPrefsManager
    {
        /// <summary>
        /// Save user preference values using Context
        /// </summary>
        /// <param name="key">Key to save the value in SharedPreference</param>
        /// <param name="value">Value to save in SharedPreference</param>
        public static void SavePrefs(string key, string value)
        {
            // The file name and mode are repeated in every method, so a change to either must be
            // made in all of them.
            ISharedPreferencesEditor editor = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess).Edit();
            editor.PutString(key, value);
            editor.Commit();
        }

        public static void SaveBooleanPrefs(string key, bool value)
        {
            ISharedPreferencesEditor editor = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess).Edit();
            editor.PutBoolean(key, value);
            editor.Commit();
        }

        public static void SaveIntPrefs(string key, int value)
        {
            ISharedPreferencesEditor editor = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess).Edit();
            editor.PutInt(key, value);
            editor.Commit();
        }

        /// <summary>
        /// Stored as text, so it reads back through GetPrefs, not GetInt, which expects a value
        /// saved by SaveIntPrefs.
        /// </summary>
        public static void SavePrefs(string key, int value)
        {
            SharedPrefsManager.SavePrefs(key, value.ToString());
        }

        // Get integer from preferences
        public static int GetInt(string prefName)
        {
            // A missing key reads as 0, which cannot be told apart from a stored 0.
            return GetInt(prefName, 0);
        }

        public static int GetInt(string prefName, int defaultValue)
        {
            ISharedPreferences sharedPrefs = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess);
            return sharedPrefs.GetInt(prefName, defaultValue);
        }

        //Save long
        public static void SaveLongPrefs(string key, long value)
        {
            ISharedPreferencesEditor editor = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess).Edit();
            editor.PutLong(key, value);
            editor.Commit();
        }

        // Get long from preferences
        public static long GetLong(string prefName)
        {
            ISharedPreferences sharedPrefs = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess);
            // A missing key reads as 0L.
            return sharedPrefs.GetLong(prefName, 0L);
        }

        //Get bool value from preference
        public static bool GetBoolean(string prefName, bool defaultValue = false)
        {
            ISharedPreferences sharedPrefs = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess);
            return sharedPrefs.GetBoolean(prefName, defaultValue);
        }

        /// <summary>
        /// Get Application related saved values from SharedPreference
        /// </summary>
        /// <param name="prefName">key to get the previously saved values from SharedPreference</param>
        /// <returns></returns>
        public static string GetPrefs(string prefName)
        {
            ISharedPreferences sharedPrefs = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess);
            // A missing key reads as an empty string, which GetJsonObject treats as absent.
            return sharedPrefs.GetString(prefName, string.Empty);
        }

        // Overload get preference with default value.
        public static string GetPrefs(string prefName, string defaultValue)
        {
            ISharedPreferences sharedPrefs = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess);
            return sharedPrefs.GetString(prefName, defaultValue);
        }

        public static void SaveDateTime(string key, DateTime value)
        {
            // Only Ticks are kept, so the Kind of the value is not stored and reads back as
            // unspecified.
            SaveLongPrefs(key, value.Ticks);
        }

        public static DateTime GetDateTime(string prefName)
        {
            ISharedPreferences sharedPrefs = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess);
            // A missing key gives 0 ticks, which is DateTime.MinValue in year 1, and
            // DateUtilsHelpers.GetLastUpdate turns that into an empty string.
            return new DateTime(sharedPrefs.GetLong(prefName, 0L));
        }

        /// <summary>
        /// Gets the json object.
        /// </summary>
        /// <returns>The json object.</returns>
        /// <param name="prefName">Pref name.</param>
        /// <typeparam name="T">The object Type.</typeparam>
        public static T GetJsonObject<T>(string prefName) where T : class
        {
            var prefString = GetPrefs(prefName);
            // Missing or empty text returns null without calling the deserializer.
            if (string.IsNullOrEmpty(prefString))
            {
                return null;
            }
            return JsonConverter.DeserializeObject<T>(prefString);
        }

        /// <summary>
        /// Saves the json object as string.
        /// </summary>
        /// <param name="prefName">Preference name.</param>
        /// <param name="value">Object to be saved.</param>
        /// <typeparam name="T">The object Type.</typeparam>
        public static void SaveJsonObject<T>(string prefName, T value) where T : class
        {
            ISharedPreferencesEditor editor = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess).Edit();
            // The whole object is stored as a single string under prefName, replacing any earlier
            // value.
            var jsonString = JsonConverter.SerializeObject(value);
            editor.PutString(prefName, jsonString);
            editor.Commit();
        }

        // double Save and Get
        public static void SavePrefsDouble(string prefName, double defaultValue)
        {
            ISharedPreferencesEditor editor = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess).Edit();
            // Kept as a float, so the value reads back with single precision; for example, 0.1
            // returns as about 0.10000000149.
            editor.PutFloat(prefName, (float)defaultValue);
            editor.Commit();
        }

        public static double GetPrefsDouble(string prefName, double defaultValue)
        {
            ISharedPreferences sharedPrefs = Application.Context.GetSharedPreferences("welvaFen", FileCreationMode.MultiProcess);
            // The default is also narrowed to float before use.
            return (double)sharedPrefs.GetFloat(prefName, (float)defaultValue);
        }
    }
}
