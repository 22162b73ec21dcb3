// Stand-in for the Android host (Mono.Android): a minimal Handler (the one a ContentObserver may be given);
// what it is posted runs as the device's background work (Host.RunInBackground).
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
            Host.RunInBackground(action);
            return true;
        }
    }
}
