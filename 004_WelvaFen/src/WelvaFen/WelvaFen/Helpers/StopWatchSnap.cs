/*
 * A process-wide stopwatch for rough timing logs: the single instance starts timing when it is
 * created, and each WriteToLog writes the elapsed milliseconds under the tag StopWatchSnap.
 */
using Android.Util;
using System.Diagnostics;

namespace WelvaFen.Helpers
{
    public class StopWatchSnap
    {
        public const string Tag = "StopWatchSnap";

        public static readonly StopWatchSnap Instance = new StopWatchSnap();

        private readonly Stopwatch _stopWatch;

        private StopWatchSnap()
        {
            _stopWatch = new Stopwatch();
            // Timing starts as soon as the instance is created, without any Start call.
            _stopWatch.Start();
        }


        public void Start()
        {
            _stopWatch.Start();
        }

        public void Stop()
        {
            _stopWatch.Stop();
        }

        public void ReStart()
        {
            _stopWatch.Restart();
        }

        /// <summary>
        /// Elapsed time is not reset here, so consecutive calls report running totals since
        /// creation or the last ReStart, such as "1523--&gt;OnCreate". The brief stop keeps the
        /// logging call itself out of the count.
        /// </summary>
        public void WriteToLog(string methodName = "")
        {
            _stopWatch.Stop();
            Log.Info(Tag, _stopWatch.ElapsedMilliseconds + "-->" + methodName);
            _stopWatch.Start();
        }
    }
}
