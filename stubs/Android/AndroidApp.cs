// Stand-in for Mono.Android's Android.App, Android.App.Job, Android.Content, Android.OS and
// Android.Preferences: only the members the Android head calls. The activity's results come from
// the phone (Android.Host.Phone); preferences live in a file of the phone's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Newtonsoft.Json;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Permission { get; set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        protected virtual void OnPause() { }

        protected virtual void OnResume() { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public virtual void OnUserInteraction() { }

        /// <summary>
        /// A new View is returned on each call here, never null; Android returns the focused view,
        /// or null when nothing has focus.
        /// </summary>
        public Views.View CurrentFocus => new Views.View();

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // Only records the request for the phone; Android would start the activity.
            Phone.PendingActivity = (requestCode, intent);
        }

        // What the system does to the activity, for the phone to call
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        public void PerformPause() => OnPause();
        public void PerformResume() => OnResume();
    }

    public class KeyguardManager : Java.Lang.Object
    {
        /// <summary>The phone has a screen lock; the user confirms it with the phone's unlock.</summary>
        public bool IsKeyguardSecure => true;

        /// <summary>
        /// IsKeyguardSecure above is fixed to true, and this intent drops the title and
        /// description. Android reports whether a secure lock is set, and returns null from this
        /// call when none is.
        /// </summary>
        public Intent CreateConfirmDeviceCredentialIntent(string title, string description) =>
            new Intent("android.app.action.CONFIRM_DEVICE_CREDENTIAL");
    }

    public enum NotificationImportance { High = 4 }

    public enum NotificationVisibility { Public = 1 }

    public class NotificationChannel : Java.Lang.Object
    {
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool Vibration { get; private set; }

        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public void EnableVibration(bool vibration) => Vibration = vibration;
    }

    public class Notification : Java.Lang.Object
    {
        public string Title, Text, ChannelId;
        public int Number;
    }

    public class NotificationManager : Java.Lang.Object
    {
        public IList<NotificationChannel> NotificationChannels { get; } = new List<NotificationChannel>();

        /// <summary>
        /// A channel whose id is already listed is added again here; Android keeps one channel per
        /// id and only updates it.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) => NotificationChannels.Add(channel);

        /// <summary>
        /// The id is ignored, and the notification is only written to the phone's output; Android
        /// posts it, replacing an earlier one with the same id.
        /// </summary>
        public void Notify(int id, Notification notification) =>
            Phone.Show($"[notification] {notification.Title}: {notification.Text} ({notification.Number})");
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824 }

    public class PendingIntent : Java.Lang.Object
    {
        public Intent Intent { get; private set; }

        /// <summary>
        /// requestCode and flags are ignored, so OneShot has no effect in this stub.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent { Intent = intent };
    }
}

namespace Android.App.Job
{
    public class JobInfo : Java.Lang.Object
    {
        public const long MinPeriodMillis = 15 * 60 * 1000;

        public int Id { get; private set; }
        public ComponentName Service { get; private set; }
        public long IntervalMillis { get; private set; }

        public class Builder
        {
            readonly JobInfo Job = new JobInfo();

            public Builder(int jobId, ComponentName jobService)
            {
                Job.Id = jobId;
                Job.Service = jobService;
            }

            /// <summary>
            /// The interval is kept as given; Android raises an interval below the minimum period
            /// up to that minimum.
            /// </summary>
            public Builder SetPeriodic(long intervalMillis)
            {
                Job.IntervalMillis = intervalMillis;
                return this;
            }

            /// <summary>
            /// Ignored in this stub.
            /// </summary>
            public Builder SetRequiresDeviceIdle(bool requiresDeviceIdle) => this;

            public JobInfo Build() => Job;
        }
    }

    public class JobParameters : Java.Lang.Object
    {
        public int JobId { get; set; }
    }

    public class JobScheduler : Java.Lang.Object
    {
        public const int ResultSuccess = 1;

        /// <summary>Keeps the job; the phone runs it.</summary>
        public int Schedule(JobInfo job)
        {
            // Only one job is kept, and a later call replaces it whatever its id; Android replaces
            // only a job with the same id.
            Phone.ScheduledJob = job;
            return ResultSuccess;
        }
    }

    public abstract class JobService : Context
    {
        public abstract bool OnStartJob(JobParameters jobParams);

        public abstract bool OnStopJob(JobParameters jobParams);

        public bool IsFinished { get; private set; }

        /// <summary>
        /// wantsReschedule is ignored; the job is only marked finished.
        /// </summary>
        public void JobFinished(JobParameters jobParams, bool wantsReschedule) => IsFinished = true;
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string JobSchedulerService = "jobscheduler";
        public const string KeyguardService = "keyguard";
        public const string NotificationService = "notification";

        static readonly App.Job.JobScheduler Scheduler = new App.Job.JobScheduler();
        static readonly App.NotificationManager Notifications = new App.NotificationManager();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case JobSchedulerService: return Scheduler;
                case KeyguardService: return new App.KeyguardManager();
                case NotificationService: return Notifications;
                default: return null;
            }
        }

        /// <summary>A string resource: the app's Resource.String id names it in Resources/values/strings.xml.</summary>
        public string GetString(int resId) => Android.Content.Res.StringResources.Get(resId);
    }

    [Flags]
    public enum ActivityFlags { SingleTop = 536870912 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionOpenDocumentTree = "android.intent.action.OPEN_DOCUMENT_TREE";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";

        public string Action { get; private set; }
        public string Type { get; private set; }
        public string Title { get; private set; }
        public List<string> Categories { get; } = new List<string>();
        public Intent Target { get; private set; }
        public Type Component { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Net.Uri Data { get; set; }

        public Intent() { }

        public Intent(string action) => Action = action;

        public Intent(Context packageContext, Type type) => Component = type;

        public Intent SetType(string type) { Type = type; return this; }

        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        public Intent SetAction(string action) { Action = action; return this; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser) { Target = target, Title = title };
    }

    public class ComponentName : Java.Lang.Object
    {
        public Java.Lang.Class Class { get; }

        public ComponentName(Context context, Java.Lang.Class cls) => Class = cls;
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    /// <summary>Content on this phone: file URIs, and the contacts provider over the phone's contacts file.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Database.ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (uri.Equals(Provider.ContactsContract.CommonDataKinds.Phone.ContentUri))
                return Provider.ContactsContract.QueryPhones(projection, selection, sortOrder);

            // Any URI other than the phones one is read as a local file, and projection, selection
            // and sort order are ignored, so both columns always come back.
            var file = new FileInfo(uri.Path);
            return new Database.ListCursor(new[] { Provider.OpenableColumns.DisplayName, Provider.OpenableColumns.Size },
                new List<object[]> { new object[] { file.Name, file.Length } });
        }

        /// <summary>
        /// Only file URIs work, since the path is opened directly; Android resolves content URIs
        /// through their provider.
        /// </summary>
        public Stream OpenInputStream(Net.Uri uri) => File.OpenRead(uri.Path);

        public Stream OpenOutputStream(Net.Uri uri) => File.Create(uri.Path);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { O = 26, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports API 33, whatever the host runs.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new FilePreferences(Phone.PathOf("shared_prefs.json"));

        class FilePreferences : ISharedPreferences, ISharedPreferencesEditor
        {
            readonly string FilePath;
            readonly Dictionary<string, string> Values;

            public FilePreferences(string filePath)
            {
                FilePath = filePath;
                Values = File.Exists(filePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(filePath)) : new Dictionary<string, string>();
            }

            public string GetString(string key, string defValue) => Values.TryGetValue(key, out string value) ? value : defValue;

            public ISharedPreferencesEditor Edit() => this;

            /// <summary>
            /// GetString sees a put at once, because Edit returns this same object; Android's
            /// editor holds changes until apply or commit. Each GetDefaultSharedPreferences call
            /// reads the file anew, so later callers do not see a change that was never applied.
            /// </summary>
            public ISharedPreferencesEditor PutString(string key, string value)
            {
                Values[key] = value;
                return this;
            }

            public void Apply() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }
}
