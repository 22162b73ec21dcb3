using System;
using SharedCommuncationObjects.ExternalClassInterfaces;

namespace SharedCommuncationObjects
{
    /// <summary>
    /// The full state of a user as the client and the server exchange it: every state is a bit of FullState.
    /// </summary>
    public class StateByBitsRequest : BaseRequest, IStateByBit
    {
        public StateByBitsRequest()
        {
        }

        public StateByBitsRequest(IStateByBit source)
        {
            source.SaveToStatesObject(this);
        }

        public States FullState { get; set; }

        public bool IsManualAvailabilityUpdated { get; set; }

        public long UpdateDate { get; set; }

        public string StateText { get; set; }

        public long? TextUpdateDate { get; set; }

        public long? AvailabilityUpdateDate { get; set; }

        public string DeviceType { get; set; }

        public string GcmRegistrationId { get; set; }

        public bool Has(States state)
        {
            return (FullState & state) != 0;
        }

        public void Add(States state)
        {
            FullState |= state;
        }

        public void Remove(States state)
        {
            FullState &= ~state;
        }

        public void Set(States state, bool isOn)
        {
            if (isOn)
            {
                Add(state);
            }
            else
            {
                Remove(state);
            }
        }

        public void SetTextUpdateDate(long ticks)
        {
            TextUpdateDate = ticks;
        }

        public void SetAvailabilityUpdateDate(long ticks)
        {
            AvailabilityUpdateDate = ticks;
        }

        public void SaveToStatesObject(IStateByBit state)
        {
            state.PhoneNumber = PhoneNumber;
            state.FullState = FullState;
            state.IsManualAvailabilityUpdated = IsManualAvailabilityUpdated;
            state.UpdateDate = UpdateDate;
            state.StateText = StateText;
            state.TextUpdateDate = TextUpdateDate;
            state.AvailabilityUpdateDate = AvailabilityUpdateDate;
        }

        public void SaveToExternalObject(IState state)
        {
            state.PhoneNumber = PhoneNumber;
            state.TextState = StateText;
            state.TextStateUpdateDate = new DateTime(TextUpdateDate ?? 0);
            state.Availability = Has(States.ManualAvailabilityStateRed) ? ManualAvailabilityStateEnum.Red :
                Has(States.ManualAvailabilityStateOrange) ? ManualAvailabilityStateEnum.Orange :
                Has(States.ManualAvailabilityStateGreen) ? ManualAvailabilityStateEnum.Green : ManualAvailabilityStateEnum.White;
            state.AvailabilityUpdateDate = new DateTime(AvailabilityUpdateDate ?? 0);
            state.ConversationMode = Has(States.IsInConversation) ? ConversationMode.Busy : ConversationMode.Free;
            state.PhoneRingerMode = Has(States.RingerModeSilent) ? PhoneRingerMode.Silent :
                Has(States.RingerModeVibrate) ? PhoneRingerMode.Vibrate : PhoneRingerMode.Normal;
            state.BatteryMode = Has(States.IsBatteryLow) ? BatteryMode.Low : BatteryMode.Normal;
            state.ChargingMode = Has(States.IsCharging) ? ChargingMode.Charging : ChargingMode.NotCharging;
            state.AirPlaneMode = Has(States.IsAirPlaneMode) ? AirPlaneMode.AirPlaneMode : AirPlaneMode.NoAirPlaneMode;
            state.BlueToothMode = Has(States.IsBlueToothOn) ? BlueToothMode.On : BlueToothMode.Off;
            state.ShutPhone = Has(States.IsPhoneOff) ? ShutDownMode.PhoneOff : ShutDownMode.PhoneOn;
            state.IsNotAvailable = Has(States.IsNotAvailable);
            state.LastUpdate = new DateTime(UpdateDate);
        }
    }
}
