/*
 * Partial state update extending BaseRequest in which every facet is nullable, so a sender can
 * leave any one unset. This differs from UpdateStateRequest, where every field always holds a
 * value. Times are long values like those in IStateByBit, with separate stamps for availability
 * and text.
 */
namespace SharedCommuncationObjects
{
    public class UpdateSpecificStatesRequest : BaseRequest
    {
        public ManualAvailabilityStateEnum? ManualAvailabilityState { get; set; }
        public bool? IsInConversation { get; set; }
        public bool? IsAirPlaneMode { get; set; }
        public bool? IsBatteryLow { get; set; }
        public bool? IsBlueToothOn { get; set; }
        public bool? IsCharging { get; set; }
        public PhoneRingerMode? RingerMode { get; set; }
        public bool? IsPhoneOff { get; set; }
        public bool? IsNotAvailable { get; set; }
        public long? UpdateDate { get; set; }
        public long? AvailabilityUpdateDate { get; set; }
        public string StateText { get; set; }
        public long? TextUpdateDate { get; set; }
    }
}
