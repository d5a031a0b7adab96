/*
 * A timer started in the static constructor fires every two seconds. On each tick it dequeues at
 * most one item from StatusQueue and raises NewDisplayMessage, so messages are shown one per tick
 * no matter how fast they arrive.
 */
using System;
using System.Timers;

namespace Evbelio.Mobile.DisplayStatusQueue
{
    public static class StatusQueueTimer
    {
        private static System.Timers.Timer QueueTimer;

        /// <summary>
        /// Handlers run on the thread-pool thread that System.Timers.Timer uses for Elapsed, not on
        /// the UI thread.
        /// </summary>
        public static Action<StatusQueueStorage> NewDisplayMessage;


        /// <summary>
        /// Runs on first use of the class, so the timer starts only once something touches
        /// StatusQueueTimer.
        /// </summary>
        static StatusQueueTimer() 
        {
            QueueTimer = new System.Timers.Timer();
            QueueTimer.Interval = 2000; //2 seconds per message
            QueueTimer.Elapsed += Timer_Elapsed;
            QueueTimer.Start();
        }


        private static void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try {
                StatusQueueStorage message = StatusQueue.GetMessage();
                if(message != null) {
                    NewDisplayMessage?.Invoke(message);
                }

            }catch{}
        }

    }


}
