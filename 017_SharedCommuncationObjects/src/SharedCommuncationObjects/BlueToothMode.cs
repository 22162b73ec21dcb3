/*
 * Bluetooth Off at 0 and On at 1, with prefixed aliases for each.
 */
namespace SharedCommuncationObjects
{
    public enum BlueToothMode
    {
        Off,

        On,

        BlueTooth_Off = Off,
        BlueTooth_On = On,
    }
}
