// Stand-in for the Android host (Mono.Android): sounds and vibration. The device has no speaker or motor:
// what would be played or felt is written to Android's log.
using Android.Runtime;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        string m_Name;

        public static MediaPlayer Create(Android.Content.Context context, int resId)
        {
            return new MediaPlayer { m_Name = Host.ResourceName("Raw", resId) };
        }

        public void Start()
        {
            Android.Util.Log.Info("MediaPlayer", "play raw/" + m_Name);
        }
    }
}

namespace Android.OS
{
    public interface IBinder
    {
    }

    public class Vibrator : Java.Lang.Object
    {
        public void Vibrate(long milliseconds)
        {
            Android.Util.Log.Info("Vibrator", "vibrate " + milliseconds + " ms");
        }
    }
}

namespace Android.Media
{
    public enum RingerMode
    {
        Silent = 0,
        Vibrate = 1,
        Normal = 2,
    }

    public partial class AudioManager : Java.Lang.Object
    {
        public RingerMode RingerMode
        {
            get { return Host.RingerMode; }
            set { Host.RingerMode = value; }
        }
    }
}
