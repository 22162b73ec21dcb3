/*
 * Two airplane states, NoAirPlaneMode at 0 and AirPlaneMode at 1, and Airplane_On is an alias for
 * 1.
 */
namespace SharedCommuncationObjects
{
    public enum AirPlaneMode
    {
        NoAirPlaneMode,

        AirPlaneMode,

        Airplane_On = AirPlaneMode,
    }
}
