// Stand-in: replacement of the WelvaFen web service (not the real server): the in-memory data of the server (users, tokens, codes, crunches, invitations).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using DataObjects.DataBaseObjects;
using Newtonsoft.Json;
using SharedCommuncationObjects;

namespace WelvaFenServerStandIn
{
    /// <summary>One registered user, keyed by the E.164 phone number.</summary>
    public class UserRecord
    {
        public string PhoneNumber { get; set; }
        public string DeviceType { get; set; }
        public string GcmRegistrationId { get; set; }
        public string AndroidId { get; set; }
        public int AppVersion { get; set; }
        /// <summary>Hours from UTC; null while unknown.</summary>
        public double? TimeZone { get; set; }
        /// <summary>Region of the last synced address book ("US"...).</summary>
        public string Region { get; set; }
        public DateTime RegisteredAt { get; set; }
        /// <summary>The last full state the user sent; null before the first one.</summary>
        public StateByBitsRequest State { get; set; }
        public UserStatePreferencesResponse Preferences { get; set; } = new UserStatePreferencesResponse();
        /// <summary>E.164 numbers this user black-listed.</summary>
        public HashSet<string> BlackList { get; set; } = new HashSet<string>();
        /// <summary>Numbers whose states this user asked for (GetContactsFullStates).</summary>
        public HashSet<string> Interests { get; set; } = new HashSet<string>();
        public List<ContactWithOriginalNumbers> Contacts { get; set; } = new List<ContactWithOriginalNumbers>();
        public List<string> Recents { get; set; } = new List<string>();
        public List<string> Favorites { get; set; } = new List<string>();
    }

    /// <summary>
    /// All the server's data. The request handlers work under <see cref="Sync"/>; the public read methods
    /// lock it too and hand out copies, so a test can look at what arrived while the server runs.
    /// </summary>
    public class Store
    {
        public object Sync { get; } = new object();

        internal readonly Dictionary<string, UserRecord> Users = new Dictionary<string, UserRecord>();
        internal readonly Dictionary<string, string> PhoneByToken = new Dictionary<string, string>();
        internal readonly Dictionary<string, string> CodeByPhone = new Dictionary<string, string>();
        internal readonly Dictionary<string, string> DeviceTypeByPhone = new Dictionary<string, string>();
        internal readonly List<Crunch> CrunchList = new List<Crunch>();
        internal readonly List<Invitation> InvitationList = new List<Invitation>();
        internal readonly List<ShareCode> ShareCodeList = new List<ShareCode>();
        int _lastInvitationId;

        // ---- used by the handlers (caller holds Sync) ----

        internal string PhoneOfToken(string token)
        {
            string phone;
            return !string.IsNullOrEmpty(token) && PhoneByToken.TryGetValue(token, out phone) ? phone : null;
        }

        internal string IssueToken(string phone)
        {
            foreach (string old in PhoneByToken.Where(p => p.Value == phone).Select(p => p.Key).ToList())
            {
                PhoneByToken.Remove(old);
            }
            string token = RandomKey(32);
            PhoneByToken[token] = phone;
            return token;
        }

        internal UserRecord FindUser(string phone)
        {
            UserRecord user;
            return phone != null && Users.TryGetValue(phone, out user) ? user : null;
        }

        internal int NextInvitationId() => ++_lastInvitationId;

        internal static string RandomKey(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

        /// <summary>A deep copy through JSON (of the runtime type's fields, read back as T).</summary>
        internal static T Copy<T>(T value) => value == null ? value : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

        // ---- public, for tests: copies taken under the lock ----

        public List<string> RegisteredPhoneNumbers()
        {
            lock (Sync) return Users.Keys.ToList();
        }

        /// <summary>A copy of the user registered with that number (E.164 or as registered), null if none.</summary>
        public UserRecord GetUser(string phone)
        {
            lock (Sync) return Copy(FindUser(Phones.Key(phone, null)));
        }

        /// <summary>The code last sent by SMS to that number and not yet used, null if none.</summary>
        public string PendingCode(string phone)
        {
            lock (Sync)
            {
                string code;
                return CodeByPhone.TryGetValue(Phones.Key(phone, null), out code) ? code : null;
            }
        }

        /// <summary>The token currently valid for that number, null if none.</summary>
        public string TokenOf(string phone)
        {
            lock (Sync)
            {
                string key = Phones.Key(phone, null);
                return PhoneByToken.Where(p => p.Value == key).Select(p => p.Key).FirstOrDefault();
            }
        }

        public List<Crunch> Crunches()
        {
            lock (Sync) return Copy(CrunchList);
        }

        public List<Invitation> Invitations()
        {
            lock (Sync) return Copy(InvitationList);
        }

        public List<ShareCode> ShareCodes()
        {
            lock (Sync) return Copy(ShareCodeList);
        }
    }
}
