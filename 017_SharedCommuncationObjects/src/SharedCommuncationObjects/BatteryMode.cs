namespace SharedCommuncationObjects
{
    public enum BatteryMode
    {
        Normal,

        Low,
    }
}
