/*
 * Ringer modes Silent 0, Vibrate 1 and Normal 2; every other name aliases one of these three.
 */
namespace SharedCommuncationObjects
{
    public enum PhoneRingerMode
    {
        Silent = 0,
        Vibrate = 1,
        Normal = 2,
        SoundOn = Normal,
        Ring = Normal,
        RingerModeSilent = Silent,
        RingerModeVibrate = Vibrate,
    }
}
