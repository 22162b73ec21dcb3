using System;

namespace SharedCommuncationObjects
{
    /// <summary>
    /// Bit flags that pack a phone's whole state into one int, each member its own power of two
    /// from 1 to 8192. They cover conversation, three manual availability levels, three ringer
    /// modes, low battery, charging, airplane, phone off, Bluetooth, Empty and not available. The
    /// aliases reuse the same bits, so 192 reads as RingerModeNormal plus IsBatteryLow, or equally
    /// as RingerModeIsNormal plus LowBattery.
    /// </summary>
    [Flags]
    public enum States
    {
        IsInConversation =1,
        ManualAvailabilityStateGreen = 2,
        ManualAvailabilityStateOrange= 4,
        ManualAvailabilityStateRed= 8,
        RingerModeSilent=16,
        RingerModeVibrate= 32,
        RingerModeNormal= 64,
        IsBatteryLow=128,
        IsCharging=256,
        IsAirPlaneMode=512,
        IsPhoneOff=1024,
        IsBlueToothOn=2048,
        Empty =4096,
        IsNotAvailable = 8192,

        // the names the older state objects use
        InConversation = IsInConversation,
        InLessonState = ManualAvailabilityStateGreen,
        InDrivingState = ManualAvailabilityStateOrange,
        InMeetingState = ManualAvailabilityStateRed,
        RingerModeIsSilent = RingerModeSilent,
        RingerModeIsVibrate = RingerModeVibrate,
        RingerModeIsNormal = RingerModeNormal,
        LowBattery = IsBatteryLow,
        IsAirPlaneModeOn = IsAirPlaneMode,
        PhoneIsOff = IsPhoneOff,
        PhoneNotAvailable = IsNotAvailable,
    }
}
