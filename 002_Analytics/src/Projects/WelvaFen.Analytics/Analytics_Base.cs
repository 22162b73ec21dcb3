/*
 * Holds the shared Google Analytics tracker and the per-device key that every helper's events
 * carry. SendEvent builds each event from the category, the action and an optional label. It adds
 * the key and the contact count as custom dimensions 2 and 3, plus up to three caller-chosen
 * dimensions, and swallows any exception. The key is a 64-bit value folded from a SHA-256 hash of
 * the SIM serial and cached in shared preferences.
 */
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Telephony;
using WelvaFen.Helpers;
using System;
using System.Security.Cryptography;
using System.Text;

namespace WelvaFen.Analytics
{
    public class Analytics_Base
    {
        protected static Tracker s_Tracker;
        private static long? s_MSKey;

        /// <summary>
        /// The getter loads the stored key only while nothing is cached; a stored zero counts as no
        /// key, so it returns null.
        /// </summary>
        public static long? MsKey
        {
            get
            {
                if (!s_MSKey.HasValue)
                {
                    long MsKey_FROM_PREF = SharedPrefsManager.GetLong("MsKey");

                    if (MsKey_FROM_PREF != 0)
                    {
                        s_MSKey = MsKey_FROM_PREF;
                    }
                }

                return s_MSKey;
            }
            set
            {
                s_MSKey = value;

                // Setting null stores 0, which the getter later reads back as no key.
                SharedPrefsManager.SaveLongPrefs("MsKey", s_MSKey ?? 0L);
            }
        }

        public static string WelvaFenContactCount { get; set; }

        protected Analytics_Base()
        {
        }

        public static void SendEvent(string category, string action, string label = null, AnalyticsCustomDimension parameterKey1 = AnalyticsCustomDimension.None, string parameterValue1 = null, AnalyticsCustomDimension parameterKey2 = AnalyticsCustomDimension.None, string parameterValue2 = null
                                    , AnalyticsCustomDimension parameterKey3 = AnalyticsCustomDimension.None, string parameterValue3 = null)
        {
            try
            {
                var eventBuilder = new HitBuilders.EventBuilder().SetCategory(category).SetAction(action);

                if (!string.IsNullOrEmpty(label))
                {
                    eventBuilder = eventBuilder.SetLabel(label);
                }

                // A null key becomes an empty string here, since Nullable ToString returns empty
                // when there is no value.
                eventBuilder.SetCustomDimension(2, MsKey.ToString());
                eventBuilder.SetCustomDimension(3, WelvaFenContactCount);

                if (parameterKey1 != AnalyticsCustomDimension.None)
                {
                    eventBuilder.SetCustomDimension((int)parameterKey1, parameterValue1);
                }

                if (parameterKey2 != AnalyticsCustomDimension.None)
                {
                    eventBuilder.SetCustomDimension((int)parameterKey2, parameterValue2);
                }

                if (parameterKey3 != AnalyticsCustomDimension.None)
                {
                    eventBuilder.SetCustomDimension((int)parameterKey3, parameterValue3);
                }

                // Any failure, including an unset tracker, is caught below and the event is
                // dropped without notice.
                s_Tracker.Send(eventBuilder.Build());
            }
            catch (Exception)
            {

            }
        }

        protected static void SetScreenNameAndSendAppView(string screenName)
        {
            s_Tracker.SetScreenName(screenName);
            s_Tracker.Send(new HitBuilders.AppViewBuilder().Build());
        }

        /// <summary>
        /// Returns 0 when the telephony service or the SIM serial is unavailable.
        /// </summary>
        protected static long CreateAnalyticsKey(Context context)
        {
            var tm = (TelephonyManager)context.GetSystemService(Context.TelephonyService);

            if (tm == null)
            {
                return 0;
            }

            return SHA256(tm.SimSerialNumber);
        }

        private static long SHA256(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return 0;
            }

            byte[] sha256 = new SHA256Managed().ComputeHash(Encoding.ASCII.GetBytes(password), 0, Encoding.ASCII.GetByteCount(password));
            long key1 = BitConverter.ToInt64(sha256, 0);
            long key2 = BitConverter.ToInt64(sha256, 8);
            long key3 = BitConverter.ToInt64(sha256, 24);

            // Folds the 32-byte hash into a long by XOR of the 8-byte words at offsets 0, 8 and
            // 24, read in the machine's byte order.
            return key1 ^ key2 ^ key3;
        }
    }
}
