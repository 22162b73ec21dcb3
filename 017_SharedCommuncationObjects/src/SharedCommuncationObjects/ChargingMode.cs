namespace SharedCommuncationObjects
{
    public enum ChargingMode
    {
        NotCharging,

        Charging,
    }
}
