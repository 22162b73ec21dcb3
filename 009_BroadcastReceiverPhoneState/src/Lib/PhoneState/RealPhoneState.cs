namespace WelvaFen.PhoneState
{
    /// <summary>
    /// The phone's call state as the phone-state receiver last saw it, and the one before.
    /// </summary>
    public class RealPhoneState
    {
        public static readonly RealPhoneState Instance = new RealPhoneState();

        public RealPhoneStateEnum CurrentStateEnum { get; set; }

        public RealPhoneStateEnum PreviousStateEnum { get; set; }
    }
}
