/*
 * Battery states Normal at 0 and Low at 1; every other name aliases one of these two values.
 */
namespace SharedCommuncationObjects
{
    public enum BatteryMode
    {
        Normal,

        Low,

        Battery_Ok = Normal,
        Battery_Low = Low,
        LowBattery = Low,
        HibernateWhenLowBattery = Low,
    }
}
