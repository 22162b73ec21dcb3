namespace SharedCommuncationObjects
{
    public enum ManualAvailabilityStateEnum
    {
        White = 0,
        Green = 1,
        Orange = 2,
        Red = 3,
    }
}
