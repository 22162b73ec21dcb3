/*
 * Four flags, each marking one part of the user's state as hidden: battery and charging,
 * availability, ringer mode, time zone.
 */
namespace SharedCommuncationObjects
{
    public class UserStatePreferencesResponse
    {
        public bool IsHideBatteryAndCharging { get; set; }
        public bool IsHideManualAvailability { get; set; }
        public bool IsHideRingerMode { get; set; }
        public bool IsHideTimeZone { get; set; }
    }
}
