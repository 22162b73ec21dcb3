/*
 * Holds the user's presence and device state and turns it into an outgoing state message. Instance
 * properties carry device modes and display options for one User object. Static properties are
 * stored through SharedPrefsManager and shared by every instance; each static getter loads its
 * preference into a backing field on first use, and each setter writes both the field and the
 * preference. The context constructor seeds defaults, including several stored statics.
 * GetStateByBitsRequest reads both kinds of property, masks indicators the user chose to hide, and
 * attaches the status text once per change.
 */
using System;
using Android.Text;
using WelvaFen.Helpers;
using SharedCommuncationObjects;
using DataObjects.DataBaseObjects;

namespace WelvaFen.DB
{
    public class User
    {
        /// <summary>
        /// Tag passed to Logger so the UserText log lines of this class can be told apart.
        /// </summary>
        private const string TAG = "User";

        /// <summary>
        /// Instance properties from here to InternetMode are plain in-memory values of this object;
        /// unlike the static members further down, none of them is written to preferences.
        /// </summary>
        public int UserImage
        {
            get;
            set;
        }

        public string PhoneNumber
        {
            get;
            set;
        }

        public string Region
        {
            get;
            set;
        }

        public string Language
        {
            get;
            set;
        }

        public bool IsRegistrationCompleted
        {
            get;
            set;
        }

        public int ViewCount
        {
            get;
            set;
        }

        public DateTime LastRecordDate
        {
            get;
            set;
        }

        /// <summary>
        /// Separate from the static IsManualAvailabilityUpdated, which is the flag
        /// GetStateByBitsRequest actually reads.
        /// </summary>
        public bool ManualAvailabilityUpdated
        {
            get;
            set;
        }

        public bool UserTextUpdated
        {
            get;
            set;
        }

        /// <summary>
        /// When true, GetStateByBitsRequest reports IsBatteryLow and IsCharging as false whatever
        /// BatteryMode and ChargingMode hold.
        /// </summary>
        public bool IsBatteryIndicatorsHidden
        {
            get;
            set;
        }

        public bool IsBatteryIndicatorsHiddenUpdated
        {
            get;
            set;
        }

        /// <summary>
        /// When true, the request carries PhoneRingerMode.SoundOn instead of the real ringer mode.
        /// </summary>
        public bool IsSoundIndicatorsHidden
        {
            get;
            set;
        }

        public bool IsSoundIndicatorsHiddenUpdated
        {
            get;
            set;
        }

        /// <summary>
        /// When true, the request sends ManualAvailabilityStateEnum.None instead of Availability.
        /// </summary>
        public bool IsStateColorHidden
        {
            get;
            set;
        }

        /// <summary>
        /// Copied as is into the request's IsNotAvailable field.
        /// </summary>
        public bool IsCriticalStateHidden
        {
            get;
            set;
        }

        public bool IsStateColorHiddenUpdated
        {
            get;
            set;
        }

        public bool IsTimeZoneHidden
        {
            get;
            set;
        }

        public bool IsTimeZoneUpdated
        {
            get;
            set;
        }

        /// <summary>
        /// Each mode has a matching date and updated flag; GetStateByBitsRequest reads only the
        /// mode values, and it does not send InternetMode at all.
        /// </summary>
        public BatteryMode BatteryMode{ get; set;}
        public DateTime BatteryModeDate{ get; set;}
        public bool BatteryModeUpdated{ get; set;}
        public ChargingMode ChargingMode{ get; set;}
        public DateTime ChargingModeDate{ get; set;}
        public bool ChargingModeUpdated{ get; set;}
        public ConversationMode ConversationMode{ get; set;}
        public DateTime ConversationModeDate{ get; set;}
        public bool ConversationModeUpdated{ get; set;}
        public PhoneRingerMode PhoneRingerMode{ get; set;}
        public DateTime PhoneRingerModeDate{ get; set;}
        public bool PhoneRingerModeUpdated{ get; set;}
        public ShutDownMode ShutDownMode{ get; set;}
        public DateTime ShutDownModeDate{ get; set;}
        public bool ShutDownModeUpdated{ get; set;}
        public AirPlaneMode AirPlaneMode{ get; set;}
        public BlueToothMode BlueToothMode{ get; set;}
        public InternetMode InternetMode{ get; set;}

        /// <summary>
        /// Cached copy of the preference; while it is null, because it was never loaded or nothing
        /// is stored, the getter reads preferences again.
        /// </summary>
        private static string _shortLanguage;
        public static string ShortLanguage
        {
            // The null-coalescing assignment stores the loaded value, so later reads skip
            // SharedPrefsManager.
            get { return _shortLanguage ?? (_shortLanguage = SharedPrefsManager.GetPrefs("shortLanguage")); }
            set { 
                _shortLanguage = value;
                SharedPrefsManager.SavePrefs ("shortLanguage", value);
            }
        }

        /// <summary>
        /// Wrapped in UserNullablePrimitive so that null can mean not loaded yet, which a plain
        /// enum field cannot express.
        /// </summary>
        private static UserNullablePrimitive<ManualAvailabilityStateEnum> _availability;
        public static ManualAvailabilityStateEnum Availability
        {
            get
            {
                if (_availability == null)
                {
                    // Stored as an int preference and cast back to the enum, so the stored number
                    // must match an enum member's value.
                    _availability = new UserNullablePrimitive<ManualAvailabilityStateEnum>((ManualAvailabilityStateEnum)SharedPrefsManager.GetInt("Availability"));
                }
                return _availability.Value;
            }
            set 
            { 
                // Replacing the cache and saving the preference together keeps later reads
                // consistent without another trip to storage.
                _availability = new UserNullablePrimitive<ManualAvailabilityStateEnum>(value);
                SharedPrefsManager.SaveIntPrefs ("Availability", (int)value);
            }
        }

        /// <summary>
        /// Same load-once and write-through pattern as Availability, under its own preference key.
        /// </summary>
        private static UserNullablePrimitive<ManualAvailabilityStateEnum> _availabilityToSetWhenCalendarEventEnds;
        public static ManualAvailabilityStateEnum AvailabilityToSetWhenCalendarEventEnds
        {
            get
            {
                if (_availabilityToSetWhenCalendarEventEnds == null)
                {
                    _availabilityToSetWhenCalendarEventEnds = new UserNullablePrimitive<ManualAvailabilityStateEnum>((ManualAvailabilityStateEnum)SharedPrefsManager.GetInt("AvailabilityToSetWhenCalendarEventEnds"));
                }
                return _availabilityToSetWhenCalendarEventEnds.Value;
            }
            set 
            { 
                _availabilityToSetWhenCalendarEventEnds = new UserNullablePrimitive<ManualAvailabilityStateEnum>(value);
                SharedPrefsManager.SaveIntPrefs ("AvailabilityToSetWhenCalendarEventEnds", (int)value);
            }
        }

        /// <summary>
        /// The date properties share GetDateTimeFromPref and SetDateTimeFromPref instead of
        /// repeating the caching pattern inline.
        /// </summary>
        private static UserNullablePrimitive<DateTime> _manualAvailabilityDate;
        public static DateTime ManualAvailabilityDate
        {
            get { return GetDateTimeFromPref(ref _manualAvailabilityDate, "ManualAvailabilityDate"); }
            set { SetDateTimeFromPref(out _manualAvailabilityDate, "ManualAvailabilityDate", value); }
        }

        /// <summary>
        /// Defaults to false when no preference exists; GetStateByBitsRequest reads this flag but
        /// does not clear it, so it stays true until it is set to false.
        /// </summary>
        private static UserNullablePrimitive<bool> _isManualAvailabilityUpdated;
        public static bool IsManualAvailabilityUpdated
        {
            get 
            {
                if (_isManualAvailabilityUpdated == null)
                {
                    _isManualAvailabilityUpdated = new UserNullablePrimitive<bool>(SharedPrefsManager.GetBoolean("IsManualAvailabilityUpdated", false));
                }
                return _isManualAvailabilityUpdated.Value;
            }
            set 
            { 
                _isManualAvailabilityUpdated = new UserNullablePrimitive<bool>(value);
                SharedPrefsManager.SaveBooleanPrefs ("IsManualAvailabilityUpdated", value);
            }
        }

        /// <summary>
        /// Stored flag with false as its default; nothing in this file reads it.
        /// </summary>
        private static UserNullablePrimitive<bool> _utcOffsetUpdated;
        public static bool UtcOffsetUpdated
        {
            get 
            {
                if (_utcOffsetUpdated == null)
                {
                    _utcOffsetUpdated = new UserNullablePrimitive<bool>(SharedPrefsManager.GetBoolean("UtcOffsetUpdated", false));
                }
                return _utcOffsetUpdated.Value;
            }
            set 
            { 
                _utcOffsetUpdated = new UserNullablePrimitive<bool>(value);
                SharedPrefsManager.SaveBooleanPrefs ("UtcOffsetUpdated", value);
            }
        }

        /// <summary>
        /// Takes the backing field by ref so the loaded value is cached in the caller's own static
        /// field; later calls return that cache without reading preferences.
        /// </summary>
        private static DateTime GetDateTimeFromPref(ref UserNullablePrimitive<DateTime> backField, string propertyName)
        {
            if (backField == null)
            {
                backField = new UserNullablePrimitive<DateTime>(SharedPrefsManager.GetDateTime(propertyName));
            }
            return backField.Value;
        }

        /// <summary>
        /// The out parameter forces a new wrapper into the backing field on every call, replacing
        /// any cached value, before the date is saved.
        /// </summary>
        private static void SetDateTimeFromPref(out UserNullablePrimitive<DateTime> backField, string propertyName, DateTime value)
        {
            backField = new UserNullablePrimitive<DateTime>(value);
            SharedPrefsManager.SaveDateTime(propertyName, value);
        }

        /// <summary>
        /// Uses emptiness rather than null as the not-loaded marker, so an empty text is read from
        /// preferences again on every get.
        /// </summary>
        private static string _userText;
        public static string UserText
        {
            get
            {
                if (TextUtils.IsEmpty(_userText))
                {
                    _userText = SharedPrefsManager.GetPrefs("UserText");
                }
                // Every get writes a log line, even when it returns the cached value.
                Logger.i(TAG, "Get UserText: " + _userText);
                return _userText;
            }
            set
            {
                Logger.i(TAG, "Set UserText: " + value);
                _userText = value;
                SharedPrefsManager.SavePrefs("UserText", value);
            }
        }

        /// <summary>
        /// Same emptiness-based caching and logging as UserText, under its own key.
        /// </summary>
        private static string _userTextToSetWhenCalendarEventEnds;
        public static string UserTextToSetWhenCalendarEventEnds
        {
            get
            {
                if (TextUtils.IsEmpty(_userTextToSetWhenCalendarEventEnds))
                {
                    _userTextToSetWhenCalendarEventEnds = SharedPrefsManager.GetPrefs("UserTextToSetWhenCalendarEventEnds");
                }
                Logger.i(TAG, "Get UserTextToSetWhenCalendarEventEnds: " + _userTextToSetWhenCalendarEventEnds);
                return _userTextToSetWhenCalendarEventEnds;
            }
            set
            {
                Logger.i(TAG, "Set UserTextToSetWhenCalendarEventEnds: " + value);
                _userTextToSetWhenCalendarEventEnds = value;
                SharedPrefsManager.SavePrefs("UserTextToSetWhenCalendarEventEnds", value);
            }
        }

        /// <summary>
        /// Marks that UserText changed since the last request; GetStateByBitsRequest sends the text
        /// only while this is true and then resets it.
        /// </summary>
        private static UserNullablePrimitive<bool> _wasTextUpdated;
        public static bool WasTextUpdated
        {
            get 
            {
                if (_wasTextUpdated == null)
                {
                    _wasTextUpdated = new UserNullablePrimitive<bool>(SharedPrefsManager.GetBoolean("WasTextUpdated", false)); 
                }
                return _wasTextUpdated.Value;
            }
            set 
            { 
                _wasTextUpdated = new UserNullablePrimitive<bool>(value);
                SharedPrefsManager.SaveBooleanPrefs ("WasTextUpdated", value); 
            }
        }

        /// <summary>
        /// Stored flag defaulting to false; the context constructor resets it to false.
        /// </summary>
        private static UserNullablePrimitive<bool> _isTextFromCalendar;
        public static bool IsTextFromCalendar
        {
            get 
            {
                if (_isTextFromCalendar == null)
                {
                    _isTextFromCalendar = new UserNullablePrimitive<bool>(SharedPrefsManager.GetBoolean("IsTextFromCalendar",false));
                }
                return _isTextFromCalendar.Value;
            }
            set 
            { 
                _isTextFromCalendar = new UserNullablePrimitive<bool>(value);
                SharedPrefsManager.SaveBooleanPrefs ("IsTextFromCalendar", value);
            }
        }

        /// <summary>
        /// Converted to UTC ticks and sent as the text update date whenever the text is included in
        /// a request.
        /// </summary>
        private static UserNullablePrimitive<DateTime> _userTextDate;
        public static DateTime UserTextDate
        {
            get { return GetDateTimeFromPref(ref _userTextDate, "UserTextDate"); }
            set { SetDateTimeFromPref(out _userTextDate, "UserTextDate", value); }
        }

        /// <summary>
        /// Leaves every instance property at its default and writes nothing to preferences.
        /// </summary>
        public User()
        {
        }

        /// <summary>
        /// UserText, WasTextUpdated, ManualAvailabilityDate, Availability and IsTextFromCalendar
        /// are static and stored, so creating a User this way overwrites those saved values for
        /// every instance.
        /// </summary>
        public User(Android.Content.Context context)
        {
            // set application default state parameters
            UserImage = Resource.Drawable.notification_contact_default_photo_round;
            UserText = UserManager.GetFirstWrittenString(context);
            // Set true so that the first state request after construction carries the initial
            // text.
            WasTextUpdated = true;
            // The availability timestamp starts at the local time of construction.
            ManualAvailabilityDate = DateTime.Now;
            Availability = ManualAvailabilityStateEnum.Green;
            BatteryMode = BatteryMode.Battery_Ok;
            BlueToothMode = BlueToothMode.BlueTooth_Off;
            ChargingMode = ChargingMode.Not_Charging;
            ConversationMode = ConversationMode.Call_Off;
            InternetMode = InternetMode.NotConnected;
            PhoneRingerMode = PhoneRingerMode.SoundOn;
            ShutDownMode = ShutDownMode.Open;
            IsCriticalStateHidden = false;
            IsTextFromCalendar = false;
        }

        /// <summary>
        /// Refreshes ConversationMode, then builds a State from the current properties;
        /// isInVoipConversation only matters when isFromVoip is true.
        /// </summary>
        public StateByBitsRequest GetStateByBitsRequest(Android.Content.Context context, bool isFromVoip = false, bool isInVoipConversation = false)
        {
            // Each local date below goes through this zone's ToUniversalTime before its Ticks are
            // taken, so the request carries UTC ticks; for example, 12:00 local in a UTC+2 zone
            // becomes 10:00 UTC.
            TimeZone localTimeZone = TimeZone.CurrentTimeZone;
            // Resolved before the branch but used only when the call is not from VoIP.
            var tMgr = (Android.Telephony.TelephonyManager)context.GetSystemService(Android.Content.Context.TelephonyService);

            if (isFromVoip)
            {
                ConversationMode = isInVoipConversation ? ConversationMode.Call_On : ConversationMode.Call_Off;
            }
            else
            {
                // Any telephony call state other than Idle, ringing included, counts as being in a
                // call.
                ConversationMode = tMgr.CallState == Android.Telephony.CallState.Idle ? ConversationMode.Call_Off : ConversationMode.Call_On;
            }

            // Hidden options mask values here: both battery flags become false, the ringer reports
            // SoundOn, and the availability colour becomes None, so the receiver sees neutral
            // values instead of the real ones.
            State state = new State()
            {
                UpdateDate = localTimeZone.ToUniversalTime(LastRecordDate).Ticks,
                StateAvailabilityDate = IsTimeZoneHidden ? (DateTime?)localTimeZone.ToUniversalTime(ManualAvailabilityDate) : (DateTime?)localTimeZone.ToUniversalTime(ManualAvailabilityDate),
                IsInConversation = ConversationMode == ConversationMode.Call_On,
                IsAirPlaneMode = AirPlaneMode == AirPlaneMode.Airplane_On,
                IsBatteryLow = !IsBatteryIndicatorsHidden && BatteryMode == BatteryMode.Battery_Low,
                IsBlueToothOn = BlueToothMode == BlueToothMode.BlueTooth_On,
                IsCharging = !IsBatteryIndicatorsHidden && ChargingMode == ChargingMode.Charging,
                IsPhoneOff = ShutDownMode == ShutDownMode.Shut_Down,
                ManualAvailabilityState = IsStateColorHidden ? ManualAvailabilityStateEnum.None : Availability,
                RingerMode = IsSoundIndicatorsHidden ? PhoneRingerMode.SoundOn : PhoneRingerMode,
                IsNotAvailable = IsCriticalStateHidden,
            };

            // The text is sent once per change: after it is attached the flag is cleared, so later
            // requests do not set StateText until WasTextUpdated is set again.
            if (WasTextUpdated)
            {
                state.StateText = UserText;
                state.SetTextUpdateDate(localTimeZone.ToUniversalTime(UserTextDate).Ticks);
                WasTextUpdated = false;
            }
            // The availability update date is attached on every request while the flag stays set,
            // since this method does not clear it.
            if (IsManualAvailabilityUpdated)
            {
                state.SetAvailabilityUpdateDate(localTimeZone.ToUniversalTime(ManualAvailabilityDate).Ticks);
                state.IsManualAvailabilityUpdated = true;
            }

            // The built State is handed back through the StateByBitsRequest return type.
            return state;
        }
    }
}
