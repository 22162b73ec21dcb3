// Stand-in for the Android host (Mono.Android): the device's content providers. ContentResolver answers
// queries over the device's own SQLite tables (contacts, raw_contacts, data, profile, calls, calendars,
// events, instances), kept in device-providers.db in Host.DataDir, and tells ContentObservers of changes;
// DeviceData is how the device program and the tests fill those tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Database;
using Android.Provider;
using Android.Runtime;
using SQLite;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public abstract partial class Context
    {
        /// <summary>The device's resolver (one per Host.DataDir).</summary>
        public virtual ContentResolver ContentResolver { get { return DeviceProviders.Current.Resolver; } }
    }

    public class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void Put(string key, string value) { Values[key] = value; }
        public void Put(string key, int value) { Values[key] = value; }
        public void Put(string key, long value) { Values[key] = value; }
        public void Put(string key, double value) { Values[key] = value; }
        public void Put(string key, bool value) { Values[key] = value ? 1 : 0; }
    }

    public static class ContentUris
    {
        public static Uri WithAppendedId(Uri contentUri, long id) { return contentUri.BuildUpon().AppendEncodedPath(id.ToString()).Build(); }
        public static Uri.Builder AppendId(Uri.Builder builder, long id) { return builder.AppendEncodedPath(id.ToString()); }
    }

    public class ContentResolver : Java.Lang.Object
    {
        readonly DeviceProviders m_Providers;
        readonly List<Tuple<string, bool, ContentObserver>> m_Observers = new List<Tuple<string, bool, ContentObserver>>();

        internal ContentResolver(DeviceProviders providers)
        {
            m_Providers = providers;
        }

        /// <summary>SELECT projection FROM the uri's table WHERE the uri's conditions AND selection ORDER BY sortOrder.</summary>
        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var target = DeviceProviders.Target(uri, selection, selectionArgs);
            if (target == null) return null;
            var columns = projection == null ? "*" : string.Join(", ", projection.Select(c => Regex.IsMatch(c, "^[A-Za-z_][A-Za-z0-9_]*$") ? "\"" + c + "\"" : c));
            return m_Providers.Query("SELECT " + columns + " FROM " + target.View + target.Where
                + (string.IsNullOrEmpty(sortOrder) ? "" : " ORDER BY " + sortOrder), target.Args);
        }

        public int Update(Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            var target = DeviceProviders.Target(uri, where, selectionArgs);
            if (target == null) return 0;
            var args = values.Values.Values.Concat(target.Args).ToArray();
            var count = m_Providers.Execute("UPDATE " + target.Table + " SET " + string.Join(", ", values.Values.Keys.Select(k => "\"" + k + "\" = ?")) + target.Where, args);
            NotifyChange(target.Changed, null);
            return count;
        }

        public int Delete(Uri uri, string where, string[] selectionArgs)
        {
            var target = DeviceProviders.Target(uri, where, selectionArgs);
            if (target == null) return 0;
            var count = m_Providers.Execute("DELETE FROM " + target.Table + target.Where, target.Args);
            m_Providers.Execute("DELETE FROM data WHERE contact_id NOT IN (SELECT _id FROM contacts)");
            m_Providers.Execute("DELETE FROM raw_contacts WHERE contact_id NOT IN (SELECT _id FROM contacts)");
            NotifyChange(target.Changed, null);
            return count;
        }

        /// <summary>The contacts' photos are not kept on this device: there is none to read.</summary>
        public Stream OpenInputStream(Uri uri) { return null; }

        public void RegisterContentObserver(Uri uri, bool notifyForDescendents, ContentObserver observer)
        {
            lock (m_Observers) m_Observers.Add(Tuple.Create(Key(uri), notifyForDescendents, observer));
        }

        public void UnregisterContentObserver(ContentObserver observer)
        {
            lock (m_Observers) m_Observers.RemoveAll(o => o.Item3 == observer);
        }

        /// <summary>Tells the observers of the uri, of its descendants, and of its ancestors (those that asked
        /// for descendants), except the observer that made the change.</summary>
        public void NotifyChange(Uri uri, ContentObserver observer)
        {
            var key = Key(uri);
            List<ContentObserver> matching;
            lock (m_Observers)
            {
                matching = m_Observers.Where(o => o.Item3 != observer && (o.Item1 == key || o.Item1.StartsWith(key + "/", StringComparison.Ordinal)
                    || (o.Item2 && key.StartsWith(o.Item1 + "/", StringComparison.Ordinal)))).Select(o => o.Item3).Distinct().ToList();
            }
            Android.Util.Log.Debug("ContentResolver", "notify " + uri + " to " + matching.Count + " observer(s)");
            foreach (var o in matching) o.DispatchChange(false, uri);
        }

        static string Key(Uri uri) { return uri.ToString().TrimEnd('/'); }
    }

    /// <summary>One device's provider database: the tables, the uri-to-table map and the statements.</summary>
    class DeviceProviders
    {
        const string PhoneType = ContactsContract.CommonDataKinds.Phone.ContentItemType;
        const string EmailType = ContactsContract.CommonDataKinds.Email.ContentItemType;
        const string Digits = "replace(replace(replace(replace(replace(replace(data1, ' ', ''), '-', ''), '(', ''), ')', ''), '+', ''), '.', '')";

        static readonly Dictionary<string, DeviceProviders> s_Devices = new Dictionary<string, DeviceProviders>();

        const string Schema = @"
CREATE TABLE IF NOT EXISTS contacts (_id INTEGER PRIMARY KEY AUTOINCREMENT, lookup TEXT, display_name TEXT, phonetic_name TEXT,
  photo_id INTEGER, photo_uri TEXT, starred INTEGER NOT NULL DEFAULT 0, times_contacted INTEGER NOT NULL DEFAULT 0,
  last_time_contacted INTEGER NOT NULL DEFAULT 0, has_phone_number INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS raw_contacts (_id INTEGER PRIMARY KEY AUTOINCREMENT, contact_id INTEGER, account_type TEXT, account_name TEXT, deleted INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS data (_id INTEGER PRIMARY KEY AUTOINCREMENT, raw_contact_id INTEGER, contact_id INTEGER, mimetype TEXT,
  is_primary INTEGER NOT NULL DEFAULT 0, is_super_primary INTEGER NOT NULL DEFAULT 0, data1, data2, data3, data4, min_match TEXT);
CREATE TABLE IF NOT EXISTS profile (_id INTEGER PRIMARY KEY AUTOINCREMENT, display_name TEXT, photo_uri TEXT, is_user_profile INTEGER NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS calls (_id INTEGER PRIMARY KEY AUTOINCREMENT, number TEXT, date INTEGER, duration INTEGER, type INTEGER, name TEXT, new INTEGER NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS calendars (_id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, account_name TEXT, account_type TEXT, calendar_displayName TEXT,
  calendar_color INTEGER, calendar_timezone TEXT, ownerAccount TEXT, visible INTEGER NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS events (_id INTEGER PRIMARY KEY AUTOINCREMENT, calendar_id INTEGER, title TEXT, eventLocation TEXT, description TEXT,
  dtstart INTEGER, dtend INTEGER, duration TEXT, eventTimezone TEXT, allDay INTEGER NOT NULL DEFAULT 0, availability INTEGER NOT NULL DEFAULT 0,
  organizer TEXT, selfAttendeeStatus INTEGER NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS instances (_id INTEGER PRIMARY KEY AUTOINCREMENT, event_id INTEGER, ""begin"" INTEGER, ""end"" INTEGER);
CREATE VIEW IF NOT EXISTS view_data AS SELECT data._id AS _id, raw_contact_id, contact_id, mimetype, is_primary, is_super_primary, data1, data2, data3, data4,
  lookup, display_name, phonetic_name, photo_id, photo_uri, starred, times_contacted, last_time_contacted, has_phone_number
  FROM data JOIN contacts ON contacts._id = data.contact_id;
CREATE VIEW IF NOT EXISTS view_phone_lookup AS SELECT contacts._id AS _id, lookup, display_name, photo_id, photo_uri, starred, times_contacted,
  last_time_contacted, has_phone_number, data1 AS number, data2 AS type, data3 AS label, data4 AS normalized_number, min_match
  FROM data JOIN contacts ON contacts._id = data.contact_id WHERE mimetype = '" + PhoneType + @"';
CREATE VIEW IF NOT EXISTS view_events AS SELECT events.*, account_name, account_type, calendar_displayName, calendar_color, calendar_timezone,
  ownerAccount, visible FROM events JOIN calendars ON calendars._id = events.calendar_id;
CREATE VIEW IF NOT EXISTS view_instances AS SELECT instances._id AS _id, event_id, ""begin"", ""end"", calendar_id, title, eventLocation, description,
  dtstart, dtend, duration, eventTimezone, allDay, availability, organizer, selfAttendeeStatus, account_name, account_type, calendar_displayName,
  calendar_color, calendar_timezone, ownerAccount, visible FROM instances JOIN view_events ON view_events._id = instances.event_id;";

        readonly SQLiteConnection m_Db;
        public readonly ContentResolver Resolver;

        DeviceProviders(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            m_Db = new SQLiteConnection(path);
            foreach (var statement in Schema.Split(';').Where(s => s.Trim().Length > 0)) m_Db.Execute(statement);
            Resolver = new ContentResolver(this);
        }

        public static DeviceProviders Current
        {
            get
            {
                var path = Path.GetFullPath(Path.Combine(Host.DataDir, "device-providers.db"));
                lock (s_Devices)
                {
                    DeviceProviders device;
                    if (!s_Devices.TryGetValue(path, out device)) s_Devices[path] = device = new DeviceProviders(path);
                    return device;
                }
            }
        }

        public class TargetInfo
        {
            public string View, Table, Where = "";
            public Uri Changed;
            public object[] Args;
        }

        /// <summary>The view that a uri reads, the table that it writes, and the conditions that it adds to the selection.</summary>
        public static TargetInfo Target(Uri uri, string selection, string[] selectionArgs)
        {
            var s = uri.PathSegments;
            var path = uri.Authority + "/" + string.Join("/", s.Select(p => Regex.IsMatch(p, "^-?[0-9]+$") ? "#" : p));
            var where = new List<string>();
            var args = new List<object>();
            Action<string, object[]> add = (condition, values) => { where.Add(condition); args.AddRange(values); };
            var target = new TargetInfo { Changed = ContactsContract.AuthorityUri };
            var contacts = uri.Authority == ContactsContract.Authority;
            switch (path.EndsWith("/#", StringComparison.Ordinal) ? path.Substring(0, path.Length - 2) : path)
            {
                case "com.android.contacts/contacts": target.View = target.Table = "contacts"; break;
                case "com.android.contacts/data": target.View = "view_data"; target.Table = "data"; break;
                case "com.android.contacts/data/phones": target.View = "view_data"; target.Table = "data"; add("mimetype = ?", new object[] { PhoneType }); break;
                case "com.android.contacts/data/emails": target.View = "view_data"; target.Table = "data"; add("mimetype = ?", new object[] { EmailType }); break;
                case "com.android.contacts/raw_contacts": target.View = target.Table = "raw_contacts"; break;
                case "com.android.contacts/profile": target.View = target.Table = "profile"; break;
                case "call_log/calls": target.View = target.Table = "calls"; target.Changed = CallLog.Calls.ContentUri; break;
                case "com.android.calendar/calendars": target.View = target.Table = "calendars"; target.Changed = CalendarContract.ContentUri; break;
                case "com.android.calendar/events": target.View = "view_events"; target.Table = "events"; target.Changed = CalendarContract.ContentUri; break;
            }
            if (target.View != null && path.EndsWith("/#", StringComparison.Ordinal))
            {
                add("_id = ?", new object[] { long.Parse(s[s.Count - 1]) });
            }
            else if (contacts && s.Count >= 3 && s[0] == "contacts" && s[1] == "lookup")
            {
                target.View = target.Table = "contacts";
                add("lookup = ?", new object[] { s[2] });
            }
            else if (contacts && s.Count == 4 && s[0] == "data" && s[1] == "phones" && s[2] == "filter")
            {
                var text = s[3];
                var digits = new string(text.Where(char.IsDigit).ToArray());
                target.View = "view_data";
                target.Table = "data";
                add("mimetype = ?", new object[] { PhoneType });
                add("(display_name LIKE ? OR display_name LIKE ? OR (? <> '' AND " + Digits + " LIKE ?))", new object[] { text + "%", "% " + text + "%", digits, "%" + digits + "%" });
            }
            else if (contacts && s.Count == 2 && s[0] == "phone_lookup")
            {
                target.View = "view_phone_lookup";
                target.Table = "data";
                add("min_match = ?", new object[] { DeviceData.MinMatch(s[1]) });
            }
            else if (uri.Authority == "com.android.calendar" && s.Count == 4 && s[0] == "instances" && s[1] == "when")
            {
                target.View = "view_instances";
                target.Table = "instances";
                target.Changed = CalendarContract.ContentUri;
                add("\"begin\" <= ? AND \"end\" >= ?", new object[] { long.Parse(s[3]), long.Parse(s[2]) });
            }
            else if (target.View == null)
            {
                if (contacts || uri.Authority == "call_log" || uri.Authority == "com.android.calendar") throw new ArgumentException("Unknown URI " + uri);
                return null;
            }
            if (!string.IsNullOrEmpty(selection)) add("(" + selection + ")", selectionArgs ?? new string[0]);
            target.Where = where.Count == 0 ? "" : " WHERE " + string.Join(" AND ", where);
            target.Args = args.ToArray();
            return target;
        }

        public int Execute(string sql, params object[] args)
        {
            lock (m_Db) return m_Db.Execute(sql, args);
        }

        public long Insert(string sql, params object[] args)
        {
            lock (m_Db)
            {
                m_Db.Execute(sql, args);
                return SQLite3.LastInsertRowid(m_Db.Handle);
            }
        }

        public ICursor Query(string sql, params object[] args)
        {
            lock (m_Db)
            {
                var statement = SQLite3.Prepare2(m_Db.Handle, sql);
                try
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        if (args[i] == null) SQLite3.BindNull(statement, i + 1);
                        else if (args[i] is long || args[i] is int) SQLite3.BindInt64(statement, i + 1, Convert.ToInt64(args[i]));
                        else SQLite3.BindText(statement, i + 1, args[i].ToString(), -1, new IntPtr(-1));
                    }
                    var count = SQLite3.ColumnCount(statement);
                    var columns = Enumerable.Range(0, count).Select(i => SQLite3.ColumnName16(statement, i)).ToArray();
                    var rows = new List<object[]>();
                    SQLite3.Result result;
                    while ((result = SQLite3.Step(statement)) == SQLite3.Result.Row)
                    {
                        rows.Add(Enumerable.Range(0, count).Select(i => Column(statement, i)).ToArray());
                    }
                    if (result != SQLite3.Result.Done)
                    {
                        throw SQLiteException.New(result, SQLite3.GetErrmsg(m_Db.Handle));
                    }
                    return new RowsCursor(columns, rows);
                }
                finally
                {
                    SQLite3.Finalize(statement);
                }
            }
        }

        static object Column(SQLitePCL.sqlite3_stmt statement, int i)
        {
            switch (SQLite3.ColumnType(statement, i))
            {
                case SQLite3.ColType.Integer: return SQLite3.ColumnInt64(statement, i);
                case SQLite3.ColType.Float: return SQLite3.ColumnDouble(statement, i);
                case SQLite3.ColType.Text: return SQLite3.ColumnString(statement, i);
                case SQLite3.ColType.Blob: return SQLite3.ColumnByteArray(statement, i);
                default: return null;
            }
        }
    }
}

namespace Android.Runtime
{
    /// <summary>Fills the device's address book, call log and calendar, and tells the observers, as the phone's
    /// own apps would (the device program's "contact" command and the tests use it).</summary>
    public static class DeviceData
    {
        /// <summary>What Settings.Secure.GetString(resolver, Settings.Secure.AndroidId) answers.</summary>
        public static string AndroidId = "9a3f5c1e7b2d4068";

        static readonly Dictionary<string, string> s_CallingCodes = new Dictionary<string, string>
        {
            { "us", "1" }, { "ca", "1" }, { "gb", "44" }, { "il", "972" }, { "de", "49" }, { "fr", "33" }, { "in", "91" }, { "ru", "7" },
        };

        static Android.Content.DeviceProviders Db { get { return Android.Content.DeviceProviders.Current; } }

        static void Notify(Android.Net.Uri uri) { Db.Resolver.NotifyChange(uri, null); }

        static long Millis(DateTime time) { return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds(); }

        /// <summary>The number in E.164 form (as data4 holds it), by the SIM's country; null if it has no digits.</summary>
        public static string NormalizeNumber(string number)
        {
            var digits = new string((number ?? "").Where(char.IsDigit).ToArray());
            string code;
            if (digits.Length == 0) return null;
            if (number.TrimStart().StartsWith("+", StringComparison.Ordinal)) return "+" + digits;
            if (digits.StartsWith("00", StringComparison.Ordinal)) return "+" + digits.Substring(2);
            if (!s_CallingCodes.TryGetValue((Host.SimCountryIso ?? "").ToLowerInvariant(), out code)) return null;
            if (code == "1" && digits.Length == 11 && digits[0] == '1') return "+" + digits;
            return "+" + code + digits.TrimStart('0');
        }

        /// <summary>The last 7 digits reversed: two numbers with the same are the same (PHONE_NUMBERS_EQUAL).</summary>
        public static string MinMatch(string number)
        {
            var digits = new string((number ?? "").Where(char.IsDigit).ToArray());
            return new string(digits.Substring(Math.Max(0, digits.Length - 7)).Reverse().ToArray());
        }

        /// <summary>Adds a contact with its phone numbers (mobile); returns its _id.</summary>
        public static long AddContact(string name, params string[] phones)
        {
            var id = Db.Insert("INSERT INTO contacts (display_name, has_phone_number) VALUES (?, ?)", name, phones.Length > 0 ? 1 : 0);
            var rawId = Db.Insert("INSERT INTO raw_contacts (contact_id) VALUES (?)", id);
            var hash = (uint)(name ?? "").Aggregate(2166136261u, (h, c) => (h ^ c) * 16777619u);
            Db.Execute("UPDATE contacts SET lookup = ? WHERE _id = ?", "0r" + rawId + "-" + hash.ToString("X8"), id);
            foreach (var phone in phones)
            {
                Db.Insert("INSERT INTO data (raw_contact_id, contact_id, mimetype, data1, data2, data4, min_match) VALUES (?, ?, ?, ?, 2, ?, ?)",
                    rawId, id, ContactsContract.CommonDataKinds.Phone.ContentItemType, phone, NormalizeNumber(phone), MinMatch(phone));
            }
            Notify(ContactsContract.AuthorityUri);
            return id;
        }

        public static void AddEmail(long contactId, string address)
        {
            Db.Insert("INSERT INTO data (raw_contact_id, contact_id, mimetype, data1, data2) VALUES ((SELECT min(_id) FROM raw_contacts WHERE contact_id = ?), ?, ?, ?, 1)",
                contactId, contactId, ContactsContract.CommonDataKinds.Email.ContentItemType, address);
            Notify(ContactsContract.AuthorityUri);
        }

        /// <summary>Joins an account's raw contact (e.g. "com.whatsapp") to the contact.</summary>
        public static void AddAccount(long contactId, string accountType, string accountName = null)
        {
            Db.Insert("INSERT INTO raw_contacts (contact_id, account_type, account_name) VALUES (?, ?, ?)", contactId, accountType, accountName);
            Notify(ContactsContract.AuthorityUri);
        }

        public static void SetStarred(long contactId, bool starred)
        {
            Db.Execute("UPDATE contacts SET starred = ? WHERE _id = ?", starred ? 1 : 0, contactId);
            Notify(ContactsContract.AuthorityUri);
        }

        /// <summary>The owner's profile ("Me").</summary>
        public static void SetProfile(string displayName, string photoUri)
        {
            Db.Execute("DELETE FROM profile");
            Db.Insert("INSERT INTO profile (display_name, photo_uri) VALUES (?, ?)", displayName, photoUri);
            Notify(ContactsContract.AuthorityUri);
        }

        /// <summary>Logs a call (its cached name is the contact's whose number matches, which counts it as contacted).</summary>
        public static long AddCall(string number, CallType type, DateTime when, int durationSeconds)
        {
            var date = Millis(when);
            var match = Db.Query("SELECT _id, display_name FROM view_phone_lookup WHERE min_match = ? AND ? <> ''", MinMatch(number), MinMatch(number));
            string name = null;
            if (match.MoveToFirst())
            {
                name = match.GetString(1);
                Db.Execute("UPDATE contacts SET times_contacted = times_contacted + 1, last_time_contacted = max(last_time_contacted, ?) WHERE _id = ?", date, match.GetLong(0));
            }
            match.Close();
            var id = Db.Insert("INSERT INTO calls (number, date, duration, type, name, new) VALUES (?, ?, ?, ?, ?, ?)",
                number, date, durationSeconds, (int)type, name, type == CallType.Missed ? 1 : 0);
            Notify(CallLog.Calls.ContentUri);
            if (name != null) Notify(ContactsContract.AuthorityUri);
            return id;
        }

        public static long AddCalendar(string displayName, string accountName, string accountType = "com.google", int color = unchecked((int)0xFF4285F4))
        {
            var id = Db.Insert("INSERT INTO calendars (name, account_name, account_type, calendar_displayName, calendar_color, calendar_timezone, ownerAccount) VALUES (?, ?, ?, ?, ?, ?, ?)",
                displayName, accountName, accountType, displayName, color, TimeZoneInfo.Local.Id, accountName);
            Notify(CalendarContract.ContentUri);
            return id;
        }

        /// <summary>Adds a one-time event and its instance; availability 0 busy, 1 free, 2 tentative.</summary>
        public static long AddEvent(long calendarId, string title, DateTime begin, DateTime end, string location = null, int availability = 0, bool allDay = false)
        {
            var id = Db.Insert("INSERT INTO events (calendar_id, title, eventLocation, dtstart, dtend, eventTimezone, allDay, availability, organizer) " +
                "VALUES (?, ?, ?, ?, ?, ?, ?, ?, (SELECT ownerAccount FROM calendars WHERE _id = ?))",
                calendarId, title, location, Millis(begin), Millis(end), TimeZoneInfo.Local.Id, allDay ? 1 : 0, availability, calendarId);
            Db.Insert("INSERT INTO instances (event_id, \"begin\", \"end\") VALUES (?, ?, ?)", id, Millis(begin), Millis(end));
            Notify(CalendarContract.ContentUri);
            return id;
        }
    }
}
