/*
 * NotCharging at 0 and Charging at 1; Connected aliases Charging and Disconnected aliases
 * NotCharging.
 */
namespace SharedCommuncationObjects
{
    public enum ChargingMode
    {
        NotCharging,

        Charging,

        Not_Charging = NotCharging,
        Connected = Charging,
        Disconnected = NotCharging,
    }
}
