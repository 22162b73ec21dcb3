/*
 * Adds typed views over the packed state record of StateByBitsRequest. StateByBits exposes the
 * stored tick counts as DateTime properties and adds view-count, reconnect, uninstall and
 * time-zone fields. State adds device fields and maps single States flags to booleans through the
 * base's Has and Set. It also maps groups of flags to ManualAvailabilityStateEnum and
 * PhoneRingerMode through Has, Add and Remove. Each group setter clears the whole group before
 * adding one flag, so these setters leave at most one flag of a group set.
 */
using SharedCommuncationObjects;

namespace DataObjects.DataBaseObjects
{
    public class StateByBits : StateByBitsRequest
    {
        #region ctr
        public StateByBits() { }
        public StateByBits(IStateByBit source) : base(source) { }
        #endregion ctr

        #region Properties
        /// <summary>
        /// Backed by the nullable tick count TextUpdateDate. The getter never returns null and
        /// reads null or 0 ticks as DateTime.MinValue. The setter stores null as 0 ticks, so null
        /// does not come back as null. Tick values outside DateTime's range make the getter throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public System.Nullable<System.DateTime> StateTextDate
        {
            get
            {
                return new System.DateTime(TextUpdateDate ?? 0);
            }
            set
            {
                TextUpdateDate = (value ?? new System.DateTime()).Ticks;
            }
        }

        /// <summary>
        /// Uses the same tick mapping as StateTextDate, applied to AvailabilityUpdateDate.
        /// </summary>
        public System.Nullable<System.DateTime> StateAvailabilityDate
        {
            get
            {
                return new System.DateTime(AvailabilityUpdateDate ?? 0);
            }
            set
            {
                AvailabilityUpdateDate = (value ?? new System.DateTime()).Ticks;
            }
        }

        /// <summary>
        /// UpdateDate is read directly as ticks with no null fallback; setting null stores 0, which
        /// reads back as DateTime.MinValue.
        /// </summary>
        public System.Nullable<System.DateTime> LastUpdated
        {
            get
            {
                return new System.DateTime(UpdateDate);
            }
            set
            {
                UpdateDate = (value ?? new System.DateTime()).Ticks;
            }
        }

        public string Waitings { get; set; }

        public int ViewCount { get; set; }
        public System.Nullable<System.DateTime> ViewCountDate { get; set; }


        public System.Nullable<System.DateTime> ReconnectPushDate { get; set; }

        public bool IsUninstalled { get; set; }

        // Time zone gap in hours
        public double TimeZone { get; set; }
        #endregion Properties
    }

    public class State : StateByBits, IFullStateClient
    {
        #region ctr
        public State() { }
        /// <summary>
        /// just a temprary constructor until we will stop using IStateByBit
        /// </summary>
        /// <param name="source"></param>
        public State(IStateByBit source) : base(source)
        {
            // Besides whatever the base constructor takes from source, these two device fields are
            // copied here.
            DeviceType = source.DeviceType;
            GcmRegistrationId = source.GcmRegistrationId;
        }
        #endregion ctr

        #region Properties
        public SharedCommuncationObjects.ManualAvailabilityStateEnum ManualAvailabilityState
        {
            get
            {
                // Flags are tested in priority order, so if both InMeetingState and InDrivingState
                // were set, InMeeting wins; with none of the three set, the result is Available.
                return (Has(States.InMeetingState) ?
                    SharedCommuncationObjects.ManualAvailabilityStateEnum.InMeeting :
                    (Has(States.InDrivingState) ?
                        SharedCommuncationObjects.ManualAvailabilityStateEnum.Driving :
                        (Has(States.InLessonState) ? SharedCommuncationObjects.ManualAvailabilityStateEnum.InLesson :
                            SharedCommuncationObjects.ManualAvailabilityStateEnum.Available)));
            }
            set
            {
                // Clearing the whole group first keeps at most one manual flag set. Available, or
                // any value without a case, leaves all three cleared.
                base.Remove(States.InMeetingState | States.InDrivingState | States.InLessonState);
                switch (value)
                {
                    case SharedCommuncationObjects.ManualAvailabilityStateEnum.InMeeting:
                        base.Add(States.InMeetingState);
                        break;
                    case SharedCommuncationObjects.ManualAvailabilityStateEnum.Driving:
                        base.Add(States.InDrivingState);
                        break;
                    case SharedCommuncationObjects.ManualAvailabilityStateEnum.InLesson:
                        base.Add(States.InLessonState);
                        break;
                }
                // Only replaces a null AvailabilityUpdateDate with 0 and keeps an existing tick
                // count, so changing the manual state does not record a new time here.
                AvailabilityUpdateDate = AvailabilityUpdateDate ?? 0;
            }
        }

        /// <summary>
        /// This and the boolean properties below each read one States flag with Has and write it
        /// with Set(flag, value).
        /// </summary>
        public bool IsInConversation
        {
            get
            {
                return Has(States.InConversation);
            }
            set
            {
                Set(States.InConversation, value);
            }
        }

        public bool IsAirPlaneMode
        {
            get
            {
                return Has(States.IsAirPlaneModeOn);
            }
            set
            {
                Set(States.IsAirPlaneModeOn, value);
            }
        }

        public bool IsBatteryLow
        {
            get
            {
                return Has(States.LowBattery);
            }
            set
            {
                Set(States.LowBattery, value);
            }
        }
        public bool IsBlueToothOn
        {
            get
            {
                return Has(States.IsBlueToothOn);
            }
            set
            {
                Set(States.IsBlueToothOn, value);
            }
        }
        public bool IsCharging
        {
            get
            {
                return Has(States.IsCharging);
            }
            set
            {
                Set(States.IsCharging, value);
            }
        }

        public SharedCommuncationObjects.PhoneRingerMode RingerMode
        {
            get
            {
                // Vibrate is checked first, then Silent, then Normal; if no ringer flag is set,
                // the getter still reports Vibrate.
                return Has(States.RingerModeIsVibrate) ? SharedCommuncationObjects.PhoneRingerMode.Vibrate :
                    Has(States.RingerModeIsSilent) ? SharedCommuncationObjects.PhoneRingerMode.Silent :
                    Has(States.RingerModeIsNormal) ? SharedCommuncationObjects.PhoneRingerMode.Normal :
                        SharedCommuncationObjects.PhoneRingerMode.Vibrate;
            }
            set
            {
                // The three ringer flags are cleared before one is added. A value with no case
                // leaves none set, which then reads back as Vibrate.
                Remove(States.RingerModeIsVibrate | States.RingerModeIsNormal | States.RingerModeIsSilent);
                switch (value)
                {
                    case SharedCommuncationObjects.PhoneRingerMode.Silent:
                        Add(States.RingerModeIsSilent);
                        break;
                    case SharedCommuncationObjects.PhoneRingerMode.Normal:
                        Add(States.RingerModeIsNormal);
                        break;
                    case SharedCommuncationObjects.PhoneRingerMode.Vibrate:
                        Add(States.RingerModeIsVibrate);
                        break;
                }
            }
        }

        public bool IsPhoneOff
        {
            get
            {
                return Has(States.PhoneIsOff);
            }
            set
            {
                Set(States.PhoneIsOff, value);
            }
        }

        public bool IsNotAvailable
        {
            get
            {
                return Has(States.PhoneNotAvailable);
            }
            set
            {
                Set(States.PhoneNotAvailable, value);
            }
        }
        public int AppVersionCode { get; set; }
        public bool IsCrunchedByMe { get; set; }
        #endregion Properties

        #region Methods
        public override string ToString()
        {
            // Joins PhoneNumber and FullState with a colon; string.Concat treats a null part as
            // empty.
            return string.Concat(PhoneNumber, ":", FullState);
        }
        #endregion Methods
    }
}
