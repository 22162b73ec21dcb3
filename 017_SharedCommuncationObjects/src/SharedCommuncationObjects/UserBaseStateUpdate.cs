/*
 * Compact state update holding the ringer mode and battery level as single bytes (0 to 255) plus
 * StateBits flags. The full variant adds state text and an integer colour.
 */
namespace SharedCommuncationObjects
{
    public class UserBaseStateUpdate
    {
        public byte RingMode { get; set; }

        public StateBits StateBitfield { get; set; }

        public byte BatteryLevel { get; set; }
    }

    public class UserFullStateUpdate : UserBaseStateUpdate
    {
        public string StateText { get; set; }

        public int StateColor { get; set; }
    }
}
