using System;
using Android.Text.Format;
using WelvaFen.Helpers;
using SharedCommuncationObjects.ExternalClassInterfaces;

namespace WelvaFen.Logics.Contacts
{
    public class ContactFullStateModel
    {
        public string NormalizedPhoneNumber;
        public string DeviceType;
        public int AppVersionCode;
        public bool IsUninstalled;
        public string ReconnectPushDate;
        public float TimeZone;
        public bool IsAirPlaneMode;
        public bool IsBatteryLow;
        public bool IsBlueToothOn;
        public bool IsCharging;
        public bool IsInConversation;
        public bool IsPhoneOff;
        public bool IsNotAvailable;
        public PhoneRingerModeEnum PhoneRingerMode;
        public long UpdateDate;
        public string StateText;
        public long TextUpdateDate;
        public ManualAvailabilityStateEnum ManualAvailabilityState;
        public long AvailabilityUpdateDate;
        public bool IsCrunchedByMe;

        public enum ManualAvailabilityStateEnum
        {
            White, Green, Orange, Red
        }

        public enum PhoneRingerModeEnum
        {
            Silent, Vibrate, Normal
        }

        public override string ToString()
        {
            return "Phone Number: " + NormalizedPhoneNumber +
                   "\nDevice Type: " + DeviceType +
                   "\nApp Version: " + AppVersionCode +
                   "\nIs Uninstalled: " + IsUninstalled +
                   "\nReconnect Push Date: " + ReconnectPushDate +
                   "\nTimeZone: " + TimeZone +
                   "\n\nIs Air Plane Mode: " + IsAirPlaneMode +
                   "\nIs Battery Low: " + IsBatteryLow +
                   "\nIs Bluetooth: " + IsBlueToothOn +
                   "\nIs Charging: " + IsCharging +
                   "\nIs In Conversation: " + IsInConversation +
                   "\nIs Phone Off: " + IsPhoneOff +
                   "\nIs Not Available: " + IsNotAvailable +
                   "\nRinger Mode: " + PhoneRingerMode +
                   "\nIs Crunched By Me: " + IsCrunchedByMe +
                   "\n\nUpdate Date: " + DateFormat.Format("dd/MM/yyyy HH:mm:ss", UpdateDate) +
                   "\nText State: " + StateText +
                   "\nText State Update Date: " + DateFormat.Format("dd/MM/yyyy HH:mm:ss", TextUpdateDate) +
                   "\nColor State: " + ManualAvailabilityState +
                   "\nColor State Update Date: " + DateFormat.Format("dd/MM/yyyy HH:mm:ss", AvailabilityUpdateDate);
                        
        }
    }
}
