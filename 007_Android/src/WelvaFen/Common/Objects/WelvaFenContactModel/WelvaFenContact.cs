using System;

namespace WelvaFen.Logics.Contacts
{
    public class Contact : SharedCommuncationObjects.ExternalClassInterfaces.IState
    {
        #region Consts

        #endregion

        #region Params

        public int Id { get; set; }
        public string LookupKey { get; set; }
        public string DisplayName { get; set; }
        public string PhoneNumber { get; set; }
        public string SimplePhoneNum { get; set; }
        public string NormalizedPhoneNum { get; set; }
        public string TextState { get; set; }
        public DateTime TextStateUpdateDate { get; set; }
        public DateTime CallDateTime { get; set; }
        public string LastCallType { get; set; }
        public int CallCount { get; set; }
        public DateTime LastUpdate { get; set; } 

        private SharedCommuncationObjects.ManualAvailabilityStateEnum _availability = SharedCommuncationObjects.ManualAvailabilityStateEnum.White;
        public DateTime LastTextOrColorUpdate
        {
            get
            {
                return TextStateUpdateDate > AvailabilityUpdateDate ? TextStateUpdateDate : AvailabilityUpdateDate;
            }
        }
        public SharedCommuncationObjects.ManualAvailabilityStateEnum Availability
        {
            get { return _availability; }
            set { _availability = value; }
        }
        public DateTime AvailabilityUpdateDate { get; set; }
        public SharedCommuncationObjects.AirPlaneMode AirPlaneMode { get; set; }
        public DateTime AirPlaneModeUpdateDate { get; set; }
        public SharedCommuncationObjects.BatteryMode BatteryMode { get; set; }
        public DateTime BatteryModeUpdateDate { get; set; }
        public SharedCommuncationObjects.BlueToothMode BlueToothMode { get; set; }
        public DateTime BlueToothModeUpdateDate { get; set; }
        public SharedCommuncationObjects.ChargingMode ChargingMode { get; set; }
        public DateTime ChargingModeUpdateDate { get; set; }
        public SharedCommuncationObjects.ConversationMode ConversationMode { get; set; }
        public DateTime ConversationModeUpdateDate { get; set; }
        public SharedCommuncationObjects.InternetMode InternetMode { get; set; }
        public DateTime InternetModeUpdateDate { get; set; }
        private SharedCommuncationObjects.PhoneRingerMode _phoneRingerMode = SharedCommuncationObjects.PhoneRingerMode.Normal;
        public SharedCommuncationObjects.PhoneRingerMode PhoneRingerMode
        {
            get { return _phoneRingerMode; }
            set { _phoneRingerMode = value; }
        }
        public DateTime PhoneRingerModeUpdateDate { get; set; }
        public SharedCommuncationObjects.ShutDownMode ShutPhone { get; set; }
        public bool IsNotAvailable { get; set; }
        public DateTime ShutPhoneUpdateDate { get; set; }
        public int ViewCount { get; set; }
        public DateTime ViewCountUpdateDate { get; set; }
        public int PhotoId { get; set; }
        public bool IsInWelvaFen { get; set; }

        private ContactCrunchStatus crunchEnum;
        public ContactCrunchStatus CrunchedState
        {
            get { return crunchEnum; }
            set { crunchEnum = value; }
        }

        public bool IsAvailable
        {
            get
            {
                return (ConversationMode == SharedCommuncationObjects.ConversationMode.No_conversation && ShutPhone == SharedCommuncationObjects.ShutDownMode.Phone_On);
            }
        }
        
        public ContactSuggestedAction SuggestedAction { get; set; }

        #endregion

        #region Basic Methods
        public override string ToString()
        {
            return DisplayName + " : " + NormalizedPhoneNum;
        }

        #endregion

        #region Extra Methods

        public DateTime LastViewedByMe { get; set; }

        public string Company { get; set; }
        public string PhoneticName { get; set; }
        public string Title { get; set; }
        public int WelvaFenContactID { get; set; }
        public bool? HasWhatsApp { get; set; }
        public bool? HasEmail { get; set; }
        public string WhatsAppNumber { get; set; }
        public string EmailAddress { get; set; }
        public bool Starred { get; set; }
        public int TimesContacted { get; set; }
        public long LastTimeContacted { get; set; }
        public string DeviceType { get; set; }

        private double _timeZone = -100;
        public double TimeZone
        {
            get { return _timeZone; }
            set { _timeZone = value; }
        }

        #endregion
    }
}
