/*
 * Plain implementation of IState with an auto-property for each member and no logic, so every
 * value and stamp is exactly what the sender set. The stamps are non-nullable DateTime, so any one
 * left unassigned holds DateTime.MinValue rather than null. The class holds one extra field beyond
 * IState.
 */
using System;
using SharedCommuncationObjects.ExternalClassInterfaces;

namespace SharedCommuncationObjects
{
    public class UpdateStateRequest : IState
    {
        public string PhoneNumber { get; set; }

        public string TextState { get; set; }
        public DateTime TextStateUpdateDate { get; set; }

        public ManualAvailabilityStateEnum Availability { get; set; }
        public DateTime AvailabilityUpdateDate { get; set; }

        public AirPlaneMode AirPlaneMode { get; set; }
        public DateTime AirPlaneModeUpdateDate { get; set; }

        public BatteryMode BatteryMode { get; set; }
        public DateTime BatteryModeUpdateDate { get; set; }

        public BlueToothMode BlueToothMode { get; set; }
        public DateTime BlueToothModeUpdateDate { get; set; }

        public ChargingMode ChargingMode { get; set; }
        public DateTime ChargingModeUpdateDate { get; set; }

        public ConversationMode ConversationMode { get; set; }
        public DateTime ConversationModeUpdateDate { get; set; }

        public InternetMode InternetMode { get; set; }
        public DateTime InternetModeUpdateDate { get; set; }

        public PhoneRingerMode PhoneRingerMode { get; set; }
        public DateTime PhoneRingerModeUpdateDate { get; set; }

        public ShutDownMode ShutPhone { get; set; }
        public bool IsNotAvailable { get; set; }
        
        public DateTime ShutPhoneUpdateDate { get; set; }

        public int ViewCount { get; set; }
        /// <summary>
        /// PhoneNum is not part of IState and is independent of PhoneNumber; nothing here keeps the
        /// two in step.
        /// </summary>
        public string PhoneNum { get; set; }
        public DateTime ViewCountUpdateDate { get; set; }
        /// <summary>
        /// LastUpdate is a separate field and is not derived from the facet stamps above.
        /// </summary>
        public DateTime LastUpdate { get; set; }
        public double TimeZone { get; set; }
    }
}
