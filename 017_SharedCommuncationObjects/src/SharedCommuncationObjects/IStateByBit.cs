/*
 * Compact state contract in which FullState packs every facet into States flag bits. Times are
 * long values rather than DateTime, and only the text and availability times are nullable.
 * SaveToExternalObject takes an IState, and SaveToStatesObject takes another IStateByBit. The
 * record also carries the device type and push registration id.
 */
using SharedCommuncationObjects.ExternalClassInterfaces;

namespace SharedCommuncationObjects
{
    public interface IStateByBit
    {
        string PhoneNumber { get; set; }

        States FullState { get; set; }

        bool IsManualAvailabilityUpdated { get; set; }

        long UpdateDate { get; set; }

        string StateText { get; set; }
        long? TextUpdateDate { get; set; }

        long? AvailabilityUpdateDate { get; set; }

        void SaveToExternalObject(IState state);
        void SaveToStatesObject(IStateByBit state);
        string DeviceType { get; set; }
        string GcmRegistrationId { get; set; }
    }
}
