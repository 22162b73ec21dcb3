using SharedCommuncationObjects;
using SQLite;
using System;

namespace WelvaFen.DAL.Models
{
    [Table("WelvaFenContacts")]
    public class WelvaFenContact
    {
        public const string TableNameConst = "WelvaFenContacts";
        public const string NormalizedNumberConst = "NormalizedNumber";
        public const string TimeZoneConst = "TimeZone";
        public const string IsNotAvailableConst = "IsNotAvailable";
        public const string DeviceTypeConst = "DeviceType";

        #region NOT Sent from the server

        [PrimaryKey, Column("_id"), AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Lookup key to map that contact to android's contacts
        /// </summary>
        public string LookupKey { get; set; }

        /// <summary>
        /// The phone number in its raw format
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Normalized number
        /// </summary>
        public string NormalizedNumber { get; set; }

        /// <summary>
        /// The text state
        /// </summary>
        public string TextState { get; set; }

        /// <summary>
        /// Last time text state was updated
        /// </summary>
        public DateTime TextStateUpdateDate { get; set; }

        /// <summary>
        /// The contact availability - free,battery,sleep etc..
        /// </summary>
        public ManualAvailabilityStateEnum Availability { get; set; }

        /// <summary>
        /// Date of the last availability update
        /// </summary>
        public DateTime AvailabilityUpdateDate { get; set; }

        /// <summary>
        /// Actual Battery mode
        /// </summary>
        public BatteryMode BatteryMode { get; set; }

        /// <summary>
        /// Actual Charging mode
        /// </summary>
        public ChargingMode ChargingMode { get; set; }

        /// <summary>
        /// Actual Conversation mode
        /// </summary>
        public ConversationMode ConversationMode { get; set; }

        /// <summary>
        /// Actual Internet mode
        /// </summary>
        public InternetMode InternetMode { get; set; }

        /// <summary>
        /// Actual Phone Ringer mode
        /// </summary>
        public PhoneRingerMode PhoneRingerMode { get; set; }

        /// <summary>
        /// Is current user crunched the client
        /// </summary>
        public bool IsCrunchedByMe { get; set; }

        #endregion

        /// <summary>
        /// Shutdown mode
        /// </summary>
        public ShutDownMode ShutPhone { get; set; }

        /// <summary>
        /// Indicates if the client is available to state or should the user use caller id
        /// </summary>
        public bool IsNotAvailable { get; set; }

        /// <summary>
        /// Shows the last time the contact was viewed in the UI
        /// </summary>
        public DateTime LastViewedByMe { get; set; }

        /// <summary>
        /// Last updated date
        /// </summary>
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// Can be iOS or Droid
        /// </summary>
        public string DeviceType { get; set; }

        /// <summary>
        /// Timezone of all the calendar events
        /// </summary>
        private double _timeZone = -100.0;

        /// <summary>
        /// Timezone of all the calendar events
        /// </summary>
        public double TimeZone { get { return _timeZone; } set { _timeZone = value; } }
    }
}
