/*
 * Builds the scheduling description for the periodic message-pull job, pointing the Android job
 * scheduler at the BackgroundService class by component name.
 */
using Android.App.Job;
using Android.Content;
using Java.Lang;
using Evbelio.Mobile.Constants;

namespace Evbelio.Mobile.Droid
{
    static class BackgroundServiceBuilder
    {
        static internal JobInfo SetupService(Context context, int jobId)
        {
            Class serviceName = Class.FromType(typeof(BackgroundService));
            ComponentName serviceComponent = new ComponentName(context, serviceName);
            JobInfo.Builder builder = new JobInfo.Builder(jobId, serviceComponent);

            // Uses the shortest period the platform allows and does not wait for the device to be
            // idle.
            return builder.SetPeriodic(JobInfo.MinPeriodMillis)
                .SetRequiresDeviceIdle(false).Build();
        }
    }
}
