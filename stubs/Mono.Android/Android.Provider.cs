// Stand-in for the Android host (Mono.Android): Uri and the contracts of the device's content providers
// (contacts, call log, calendar, secure settings), with Android's own uris and column names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Uri = Android.Net.Uri;

namespace Android.Net
{
    /// <summary>An immutable uri: "scheme://authority/path?query" or "scheme:opaque-part".</summary>
    public class Uri : Java.Lang.Object
    {
        readonly string m_Text;

        Uri(string text)
        {
            m_Text = text;
        }

        public static Uri Parse(string uriString) { return new Uri(uriString); }

        /// <summary>Appends an already encoded path segment (as Android does).</summary>
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment)
        {
            return baseUri.BuildUpon().AppendEncodedPath(pathSegment).Build();
        }

        /// <summary>Percent-encodes all but letters, digits and "_-!.~'()*".</summary>
        public static string Encode(string s)
        {
            if (s == null) return null;
            var text = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(s))
            {
                var c = (char)b;
                text.Append(b < 128 && (char.IsLetterOrDigit(c) || "_-!.~'()*".IndexOf(c) >= 0) ? c.ToString() : "%" + b.ToString("X2"));
            }
            return text.ToString();
        }

        public static string Decode(string s) { return s == null ? null : System.Uri.UnescapeDataString(s); }

        public string Scheme { get { var i = m_Text.IndexOf(':'); return i > 0 ? m_Text.Substring(0, i) : null; } }

        string Hierarchical { get { var i = m_Text.IndexOf("://", StringComparison.Ordinal); return i < 0 ? null : m_Text.Substring(i + 3).Split('?', '#')[0]; } }

        public string Authority { get { return Hierarchical?.Split('/')[0]; } }

        /// <summary>The decoded path segments.</summary>
        public IList<string> PathSegments
        {
            get { return (Hierarchical ?? "").Split('/').Skip(1).Where(s => s.Length > 0).Select(Decode).ToList(); }
        }

        public string LastPathSegment { get { return PathSegments.LastOrDefault(); } }

        public Builder BuildUpon() { return new Builder(m_Text); }

        public override string ToString() { return m_Text; }
        public override bool Equals(object obj) { return obj is Uri other && other.m_Text == m_Text; }
        public override int GetHashCode() { return m_Text.GetHashCode(); }

        public class Builder : Java.Lang.Object
        {
            string m_Text;

            internal Builder(string text)
            {
                m_Text = text;
            }

            public Builder AppendEncodedPath(string newSegment)
            {
                m_Text = m_Text.TrimEnd('/') + "/" + newSegment;
                return this;
            }

            public Builder AppendPath(string newSegment) { return AppendEncodedPath(Encode(newSegment)); }

            public Uri Build() { return new Uri(m_Text); }
        }
    }
}

namespace Android.Provider
{
    public static class BaseColumns { public const string Id = "_id", Count = "_count"; }

    public static class ContactsContract
    {
        public const string Authority = "com.android.contacts";
        public static Uri AuthorityUri { get; } = Uri.Parse("content://com.android.contacts");

        public static class ContactsColumns
        {
            public const string DisplayName = "display_name", HasPhoneNumber = "has_phone_number", LookupKey = "lookup",
                PhotoId = "photo_id";
        }

        public static class Contacts
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://com.android.contacts/contacts");
            public static Uri ContentLookupUri { get; } = Uri.Parse("content://com.android.contacts/contacts/lookup");

            public static class InterfaceConsts
            {
                public const string Id = "_id", DisplayName = "display_name", PhoneticName = "phonetic_name",
                    PhotoId = "photo_id", PhotoUri = "photo_uri", Starred = "starred",
                    TimesContacted = "times_contacted", LastTimeContacted = "last_time_contacted", HasPhoneNumber = "has_phone_number",
                    LookupKey = "lookup";
            }

            public static class Photo { public const string ContentDirectory = "photo"; }

            /// <summary>The same directory, as 015's widget names it.</summary>
            public static class Photos { public const string ContentDirectory = "photo"; }
        }

        public static class Data
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://com.android.contacts/data");

            public static class InterfaceConsts
            {
                public const string Id = "_id", ContactId = "contact_id", Mimetype = "mimetype",
                    DisplayName = "display_name", Data1 = "data1", Data2 = "data2",
                    Data4 = "data4", IsSuperPrimary = "is_super_primary";
            }
        }

        public static class CommonDataKinds
        {
            public static class Phone
            {
                public const string ContentItemType = "vnd.android.cursor.item/phone_v2";
                public static Uri ContentUri { get; } = Uri.Parse("content://com.android.contacts/data/phones");
                public static Uri ContentFilterUri { get; } = Uri.Parse("content://com.android.contacts/data/phones/filter");
                public const string Number = "data1", NormalizedNumber = "data4";

                public static class InterfaceConsts
                {
                    public const string Id = "_id", ContactId = "contact_id", DisplayName = "display_name",
                        PhotoId = "photo_id", Data1 = "data1", Data2 = "data2",
                        Data4 = "data4", Type = "data2", IsSuperPrimary = "is_super_primary";
                }
            }

            public static class Email
            {
                public const string ContentItemType = "vnd.android.cursor.item/email_v2";
                public static Uri ContentUri { get; } = Uri.Parse("content://com.android.contacts/data/emails");
                public const string Address = "data1";

                public static class InterfaceConsts { public const string Id = "_id", ContactId = "contact_id", Data1 = "data1"; }
            }
        }

        public static class PhoneLookup
        {
            public static Uri ContentFilterUri { get; } = Uri.Parse("content://com.android.contacts/phone_lookup");

            public static class InterfaceConsts
            {
                public const string Id = "_id", DisplayName = "display_name", PhotoId = "photo_id",
                    Number = "number", NormalizedNumber = "normalized_number", Type = "type",
                    Starred = "starred", TimesContacted = "times_contacted", LastTimeContacted = "last_time_contacted",
                    LookupKey = "lookup";
            }
        }

        public static class RawContacts
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://com.android.contacts/raw_contacts");

            public static class InterfaceConsts
            {
                public const string Id = "_id", ContactId = "contact_id", AccountType = "account_type",
                    AccountName = "account_name";
            }
        }

        public static class Profile
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://com.android.contacts/profile");

            public static class InterfaceConsts
            {
                public const string Id = "_id", DisplayName = "display_name", PhotoUri = "photo_uri",
                    IsUserProfile = "is_user_profile";
            }
        }

        public static class Intents
        {
            public static class Insert { public const string Phone = "phone"; }
        }
    }

    public enum CallType
    {
        Incoming = 1,
        Outgoing = 2,
        Missed = 3,
        Voicemail = 4,
        Rejected = 5,
        Blocked = 6,
    }

    public static class CallLog
    {
        public static Uri ContentUri { get; } = Uri.Parse("content://call_log");

        public static class Calls
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://call_log/calls");
            public const string Id = "_id", Number = "number", Date = "date",
                Duration = "duration", Type = "type", CachedName = "name",
                New = "new";
        }
    }

    public static class CalendarContract
    {
        public static Uri ContentUri { get; } = Uri.Parse("content://com.android.calendar");

        public static class Calendars
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://com.android.calendar/calendars");

            public static class InterfaceConsts
            {
                public const string Id = "_id", Name = "name", AccountName = "account_name",
                    AccountType = "account_type", CalendarDisplayName = "calendar_displayName", CalendarColor = "calendar_color",
                    CalendarTimeZone = "calendar_timezone", OwnerAccount = "ownerAccount", Visible = "visible";
            }
        }

        public static class Events
        {
            public static Uri ContentUri { get; } = Uri.Parse("content://com.android.calendar/events");

            public static class InterfaceConsts
            {
                public const string Id = "_id", CalendarId = "calendar_id", Title = "title",
                    EventLocation = "eventLocation", Description = "description", Dtstart = "dtstart",
                    Dtend = "dtend", Duration = "duration", EventTimezone = "eventTimezone",
                    AllDay = "allDay", Availability = "availability", Organizer = "organizer",
                    SelfAttendeeStatus = "selfAttendeeStatus", OwnerAccount = "ownerAccount", CalendarTimezone = "calendar_timezone",
                    CalendarDisplayName = "calendar_displayName", Visible = "visible";
            }
        }

        public static class Instances
        {
            /// <summary>Queried as ContentUri/when/{begin ms}/{end ms}.</summary>
            public static Uri ContentUri { get; } = Uri.Parse("content://com.android.calendar/instances/when");
            public const string Begin = "begin", End = "end", EventId = "event_id";
        }
    }

    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                return name == AndroidId ? Android.Runtime.DeviceData.AndroidId : null;
            }
        }
    }
}
