/*
 * Contract for a phone's full state keyed by PhoneNumber. Each facet is paired with its own
 * non-nullable DateTime of last change: text, manual availability, airplane, battery, Bluetooth,
 * charging, conversation, internet, ringer, shutdown and view count. The record also has an
 * overall LastUpdate and a double TimeZone. UpdateStateRequest implements it, and
 * IStateByBit.SaveToExternalObject takes one as its argument.
 */
using System;

namespace SharedCommuncationObjects.ExternalClassInterfaces
{
    public interface IState
    {
        string PhoneNumber { get; set; }

        string TextState { get; set; }
        DateTime TextStateUpdateDate { get; set; }

        ManualAvailabilityStateEnum Availability { get; set; }
        DateTime AvailabilityUpdateDate { get; set; }

        AirPlaneMode AirPlaneMode { get; set; }
        DateTime AirPlaneModeUpdateDate { get; set; }

        BatteryMode BatteryMode { get; set; }
        DateTime BatteryModeUpdateDate { get; set; }

        BlueToothMode BlueToothMode { get; set; }
        DateTime BlueToothModeUpdateDate { get; set; }

        ChargingMode ChargingMode { get; set; }
        DateTime ChargingModeUpdateDate { get; set; }

        ConversationMode ConversationMode { get; set; }
        DateTime ConversationModeUpdateDate { get; set; }

        InternetMode InternetMode { get; set; }
        DateTime InternetModeUpdateDate { get; set; }

        PhoneRingerMode PhoneRingerMode { get; set; }
        DateTime PhoneRingerModeUpdateDate { get; set; }

        ShutDownMode ShutPhone { get; set; }
        /// <summary>
        /// IsNotAvailable is the one facet flag with no paired update time.
        /// </summary>
        bool IsNotAvailable { get; set; }
        DateTime ShutPhoneUpdateDate { get; set; }

        int ViewCount { get; set; }

        DateTime ViewCountUpdateDate { get; set; }

        DateTime LastUpdate { get; set; }

        double TimeZone { get; set; }
    }
}
