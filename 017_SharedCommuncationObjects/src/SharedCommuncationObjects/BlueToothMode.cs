namespace SharedCommuncationObjects
{
    public enum BlueToothMode
    {
        Off,

        On,
    }
}
