// Stand-in for the Android host (Mono.Android): the device's clock and the alarm clock. Host.Now is the
// phone's time: it runs with the real time and the device's "wait" command moves it forward
// (Host.AdvanceClock), which sends the PendingIntent of each AlarmManager alarm that falls due on the way
// (and starts the work scheduled with Host.RunAt), in time order and at its time, and runs the work that it
// started before the next one (repeating alarms are armed again). JavaSystem.CurrentTimeMillis reads it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.App
{
    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3,
    }

    /// <summary>The phone's alarm clock (Context.AlarmService); the alarms are kept by the device (Host).</summary>
    public class AlarmManager : Java.Lang.Object
    {
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Host.SetAlarm(type, triggerAtMillis, 0, operation);
        }

        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Host.SetAlarm(type, triggerAtMillis, 0, operation);
        }

        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            Host.SetAlarm(type, triggerAtMillis, intervalMillis, operation);
        }

        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            Host.SetAlarm(type, triggerAtMillis, intervalMillis, operation);
        }

        public void Cancel(PendingIntent operation)
        {
            Host.CancelAlarm(operation);
        }
    }
}

namespace Java.Lang
{
    public static class JavaSystem
    {
        /// <summary>The device's clock in milliseconds since 1970 (UTC).</summary>
        public static long CurrentTimeMillis()
        {
            return Host.NowMillis;
        }
    }
}

namespace Android.Runtime
{
    public static partial class Host
    {
        /// <summary>An alarm that the app set: when it is due (device time) and what it sends then (or, for
        /// work scheduled with RunAt, no Operation).</summary>
        public sealed class Alarm
        {
            internal long DueMillis;
            internal long Sequence;
            internal Action Work;

            public DateTime Due { get { return DateTimeOffset.FromUnixTimeMilliseconds(DueMillis).LocalDateTime; } }
            public TimeSpan Interval { get; internal set; }
            public Android.App.PendingIntent Operation { get; internal set; }

            public override string ToString()
            {
                return Due.ToString("yyyy-MM-dd HH:mm:ss") + " " + (Operation != null ? Operation.Intent.ToString() : "scheduled work")
                    + (Interval > TimeSpan.Zero ? " every " + Interval : "");
            }
        }

        static readonly object s_ClockLock = new object();
        static TimeSpan s_ClockOffset;
        static readonly long s_BootMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        static readonly List<Alarm> s_Alarms = new List<Alarm>();
        static long s_AlarmSequence;

        /// <summary>The device's current (local) time: the real time, moved forward by the device's waits.</summary>
        public static DateTime Now
        {
            get { lock (s_ClockLock) return DateTime.Now + s_ClockOffset; }
        }

        /// <summary>The device's current time in milliseconds since 1970 (UTC), as Java reads it.</summary>
        public static long NowMillis
        {
            get { lock (s_ClockLock) return DateTimeOffset.UtcNow.Add(s_ClockOffset).ToUnixTimeMilliseconds(); }
        }

        /// <summary>Milliseconds since the device booted, on the device's clock (SystemClock.ElapsedRealtime).</summary>
        public static long ElapsedRealtimeMillis
        {
            get { return NowMillis - s_BootMillis; }
        }

        /// <summary>The AlarmManager alarms that are set, earliest first.</summary>
        public static List<Alarm> Alarms()
        {
            lock (s_Alarms)
            {
                return s_Alarms.Where(a => a.Operation != null).OrderBy(a => a.DueMillis).ThenBy(a => a.Sequence).ToList();
            }
        }

        /// <summary>Starts the work as background work (RunInBackground) when the device's clock reaches the time
        /// (milliseconds since 1970, as NowMillis): a scheduled executor's task.</summary>
        public static void RunAt(long atMillis, Action work)
        {
            lock (s_Alarms)
            {
                s_Alarms.Add(new Alarm { DueMillis = atMillis, Work = work, Sequence = ++s_AlarmSequence });
            }
        }

        /// <summary>Sets an alarm; one with the same PendingIntent (PendingIntent.Equals) is replaced, as on Android.</summary>
        public static void SetAlarm(Android.App.AlarmType type, long triggerAtMillis, long intervalMillis, Android.App.PendingIntent operation)
        {
            var due = type == Android.App.AlarmType.ElapsedRealtime || type == Android.App.AlarmType.ElapsedRealtimeWakeup
                ? s_BootMillis + triggerAtMillis
                : triggerAtMillis;
            var alarm = new Alarm
            {
                DueMillis = due,
                // Android keeps repeating alarms at least a minute apart
                Interval = intervalMillis > 0 ? TimeSpan.FromMilliseconds(Math.Max(intervalMillis, 60000)) : TimeSpan.Zero,
                Operation = operation,
            };
            lock (s_Alarms)
            {
                s_Alarms.RemoveAll(a => a.Operation != null && a.Operation.Equals(operation));
                alarm.Sequence = ++s_AlarmSequence;
                s_Alarms.Add(alarm);
            }
            Android.Util.Log.Info("AlarmManager", "set " + alarm);
        }

        public static void CancelAlarm(Android.App.PendingIntent operation)
        {
            int removed;
            lock (s_Alarms)
            {
                removed = s_Alarms.RemoveAll(a => a.Operation != null && a.Operation.Equals(operation));
            }
            Android.Util.Log.Info("AlarmManager", "cancel " + operation.Intent + ": " + removed + " alarm(s)");
        }

        static void MoveClockTo(long millis)
        {
            lock (s_ClockLock)
            {
                var ahead = millis - DateTimeOffset.UtcNow.Add(s_ClockOffset).ToUnixTimeMilliseconds();
                if (ahead > 0)
                {
                    s_ClockOffset += TimeSpan.FromMilliseconds(ahead);
                }
            }
        }

        /// <summary>Whether Settle also waits for the work the app hands to the thread pool, which the device does not
        /// track one by one: it waits (20 seconds at most) until no pool thread is busy. The device program sets it.</summary>
        public static bool WaitsForThreadPool;

        static void WaitForThreadPool()
        {
            for (int i = 0; i < 400 && WaitsForThreadPool; i++)
            {
                int maxWorkers, maxIo, freeWorkers, freeIo;
                System.Threading.ThreadPool.GetMaxThreads(out maxWorkers, out maxIo);
                System.Threading.ThreadPool.GetAvailableThreads(out freeWorkers, out freeIo);
                if (System.Threading.ThreadPool.PendingWorkItemCount == 0 && maxWorkers - freeWorkers == 0)
                {
                    return;
                }
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>Runs the work that is waiting (background work, then the main thread's queue) until none is left.</summary>
        public static void Settle()
        {
            while (true)
            {
                WaitForThreadPool();
                WaitForBackgroundWork();
                RunMainQueue();
                bool idle;
                lock (s_Background)
                {
                    idle = s_Background.Count == 0;
                }
                lock (s_MainQueue)
                {
                    idle = idle && s_MainQueue.Count == 0;
                }
                if (idle)
                {
                    return;
                }
            }
        }

        /// <summary>Moves the device's clock forward by the given time (zero: fires what is already due). Each
        /// alarm due on the way fires at its time (told to firing first) and its work is settled; returns the
        /// alarms fired, in order.</summary>
        public static List<Alarm> AdvanceClock(TimeSpan by, Action<Alarm> firing = null)
        {
            Settle();
            var target = NowMillis + (long)by.TotalMilliseconds;
            var fired = new List<Alarm>();
            while (true)
            {
                Alarm next;
                lock (s_Alarms)
                {
                    next = s_Alarms.Where(a => a.DueMillis <= target).OrderBy(a => a.DueMillis).ThenBy(a => a.Sequence).FirstOrDefault();
                    if (next == null)
                    {
                        break;
                    }
                    s_Alarms.Remove(next);
                    if (next.Interval > TimeSpan.Zero)
                    {
                        s_Alarms.Add(new Alarm
                        {
                            DueMillis = next.DueMillis + (long)next.Interval.TotalMilliseconds,
                            Interval = next.Interval,
                            Operation = next.Operation,
                            Sequence = ++s_AlarmSequence,
                        });
                    }
                }
                MoveClockTo(next.DueMillis);
                fired.Add(next);
                Android.Util.Log.Info("AlarmManager", "fire " + next);
                firing?.Invoke(next);
                if (next.Operation != null)
                {
                    next.Operation.Send();
                }
                else
                {
                    RunInBackground(next.Work);
                }
                Settle();
            }
            MoveClockTo(target);
            return fired;
        }

        /// <summary>How many receivers a broadcast of this intent reaches: the one it names, else the manifest's
        /// receivers of its action and those registered for it.</summary>
        public static int ReceiverCount(Android.Content.Intent intent)
        {
            if (intent.Component != null)
            {
                return 1;
            }
            lock (s_Receivers)
            {
                return ManifestReceivers(intent.Action).Count() + s_Receivers.Count(r => r.Item3.HasAction(intent.Action));
            }
        }
    }
}
