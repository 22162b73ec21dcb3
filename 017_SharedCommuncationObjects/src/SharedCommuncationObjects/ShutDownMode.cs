/*
 * Only PhoneOn at 0 and PhoneOff at 1 exist as values. Note that the alias On equals PhoneOff (1)
 * and the alias Off equals PhoneOn (0).
 */
namespace SharedCommuncationObjects
{
    public enum ShutDownMode
    {
        PhoneOn = 0,
        PhoneOff = 1,
        Open = PhoneOn,
        Shut_Down = PhoneOff,
        Phone_On = PhoneOn,
        On = PhoneOff,
        Off = PhoneOn,
        BackToLife = PhoneOn,
        ShutDown = PhoneOff,
        Normal = PhoneOn,
    }
}
