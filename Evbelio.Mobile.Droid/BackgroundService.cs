/*
 * Android JobService run periodically by the scheduler that the main activity sets up. Each start
 * pulls server messages on a worker thread under a timeout just under a minute and posts any
 * result to the UI through MessagingCenter on the main thread. It then reports completion to the
 * scheduler and asks for a reschedule if the pull threw.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using Evbelio.Mobile.BackgroundService;
using Evbelio.Mobile.DataPuller;
using Xamarin.Forms;

namespace Evbelio.Mobile.Droid
{
    [Service(Name = "com.Evbelio.Mail.BackgroundService", Permission = "android.permission.BIND_JOB_SERVICE")]
    public class BackgroundService : JobService
    {
        private readonly static int TimeOutMilliseconds = 59999;

        private readonly static string NotificationTitle = "Evbelio Messages";
        private readonly static string NotificationBody = "New Messages Are Available";

        private CancellationTokenSource CancelTokenSource;

        public override bool OnStartJob(JobParameters jobParams)
        {
            // The source cancels itself after 59999 ms, and OnStopJob also cancels it when the
            // system stops the job early.
            CancelTokenSource = new CancellationTokenSource(BackgroundService.TimeOutMilliseconds);

            Task.Run(() =>
            {
                bool NeedsReschedule = true;
                try
                {
                    var pull = new AndroidDataPuller();
                    // Blocking on Result only holds up the thread-pool thread. Failures arrive
                    // wrapped in an AggregateException, whose inner exception carries the cause.
                    List<EvbelioMsgItem> BackgroundStorage = pull.PullServerData(CancelTokenSource).Result;

                    if (BackgroundStorage != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MessagingCenter.Send<BackgroundServiceStorage>(new BackgroundServiceStorage()
                            {
                                Message = BackgroundStorage
                            }, "");
                        });
                    }
                    // Reached only when the pull did not throw, including when it returned null.
                    NeedsReschedule = false;
                }
                catch(Exception ex)
                {
                    Console.Write(ex.InnerException.ToString());
                }
                finally
                {
                    // Runs on every path so the scheduler learns the job ended; passing true
                    // requests a retry.
                    JobFinished(jobParams, NeedsReschedule);
                }
            });

            // True tells the system that work continues on another thread and will end with
            // JobFinished.
            return true;
        }

        public override bool OnStopJob(JobParameters jobParams)
        {
            if (CancelTokenSource.Token.CanBeCanceled)
            {
                CancelTokenSource.Cancel();
            }

            // True asks the scheduler to reschedule the job that was stopped.
            return true;
        }
    }
}
