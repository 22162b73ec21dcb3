using System;

namespace SharedCommuncationObjects
{
    /// <summary>
    /// Call-progress flags: Idle is 0, Dailing 1 and InConversation 2, so they combine bitwise and
    /// Idle means no bit set.
    /// </summary>
    [Flags]
    public enum StateBits
    {
        Idle = 0,

        Dailing = 1,

        InConversation = 2,
    }
}
