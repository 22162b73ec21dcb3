/*
 * Adds to IFullState a separate bool or enum property for each facet. Their names match flags in
 * States, such as IsBatteryLow, IsCharging and IsBlueToothOn, plus a PhoneRingerMode and the
 * manual availability value.
 */
namespace SharedCommuncationObjects
{
    public interface IFullStateClient : IFullState
    {
        ManualAvailabilityStateEnum ManualAvailabilityState { get; set; }

        bool IsInConversation { get; set; }

        bool IsAirPlaneMode { get; set; }

        bool IsBatteryLow { get; set; }

        bool IsBlueToothOn { get; set; }

        bool IsCharging { get; set; }

        PhoneRingerMode RingerMode { get; set; }

        bool IsPhoneOff { get; set; }
        bool IsNotAvailable { get; set; }
    }
}
