namespace SharedCommuncationObjects
{
    public enum AirPlaneMode
    {
        NoAirPlaneMode,

        AirPlaneMode,
    }
}
