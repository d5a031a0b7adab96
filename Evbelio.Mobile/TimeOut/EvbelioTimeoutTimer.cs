/*
 * Runs one static timer that ticks every second and compares idle time since the last user
 * interaction with a threshold in minutes. Once the threshold is exceeded, it stops the timer,
 * marks it timed out and raises TimeOut without waiting. Start must be called to begin checking
 * and clears the timed-out flag. The flag stays set until the next Start.
 */
using System;
using Timer = System.Timers.Timer;

namespace Evbelio.Mobile.TimeOut
{
    public class EvbelioTimeoutTimer
    {
        public const int DefaultThreasholdForTimeOutMin = 10;
        public const int TimerResolutionInMs = 1000;

        /// <summary>
        /// Compared against fractional minutes: with the default 10, 10.5 idle minutes trigger a
        /// timeout and exactly 10 do not.
        /// </summary>
        public static int ThresholdForTimeOutMin { get; set; } = DefaultThreasholdForTimeOutMin;
        public static bool HasTimerTimedOut { get; private set; } = false;

        private static Timer timer = null;

        static EvbelioTimeoutTimer()
        {
            timer = new Timer();
            timer.Interval = TimerResolutionInMs;
            timer.Elapsed += Timer_Elapsed;
        }

        //Will need to stop the time on disposal, otherwise it continue, even after we have exited the app
        ~EvbelioTimeoutTimer()
        {
            timer.Dispose();
        }

        public static void StartTimeoutSeq()
        {
            Stop();
            HasTimerTimedOut = true;
            // Handlers run on Task.Run, without the tick waiting for them; with no subscriber
            // nothing is called.
            var timeOut = TimeOut;
            if (timeOut != null) System.Threading.Tasks.Task.Run(timeOut);
        }

        public static void Start()
        {
            timer.Start();
            HasTimerTimedOut = false;
        }

        public static void Stop()
        {
            timer.Stop();
        }

        public static bool IsTimerOn
        {
            get
            {
                return timer.Enabled;
            }
        }

        public static Action TimeOut;

        private static void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // DateTime.UtcNow is used here, so the platform's last interaction time must be in UTC
            // for the difference to hold.
            var TimeDiffSinceLastUserInteraction = (DateTime.UtcNow - LastUserInteractionOsIndependent.GetLastUserInteractionDateTime()).TotalMinutes;
            if (TimeDiffSinceLastUserInteraction > ThresholdForTimeOutMin)
            {
                StartTimeoutSeq();
            }
        }
    }
}
