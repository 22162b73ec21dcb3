// Stand-in for the Android host (Mono.Android): Handler. A handler of the main looper runs what it is posted
// on the main thread's queue; any other runs it as the device's background work (Host.RunInBackground).
using System;
using Android.Runtime;

namespace Android.OS
{
    public class Handler : Java.Lang.Object
    {
        public Handler() { }

        public Handler(Looper looper)
        {
            Looper = looper;
        }

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            if (Looper == Looper.MainLooper)
            {
                Host.PostToMainThread(action);
            }
            else
            {
                Host.RunInBackground(action);
            }
            return true;
        }

        public bool Post(Java.Lang.IRunnable runnable)
        {
            return Post(runnable.Run);
        }
    }
}
