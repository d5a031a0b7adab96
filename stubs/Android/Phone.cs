// Stand-in for the phone under Android (no Android workload can be had here): the host hooks
// that the Android stand-in reports to and that stubs/Device drives. The phone's data folder,
// its main loop, and what the app has asked of the user (a picker, a screen-lock confirmation,
// a permission) until the user answers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Host
{
    public static class Phone
    {
        /// <summary>The phone's storage: preferences, key store, contacts, push token.</summary>
        public static string DataFolder { get; set; } = Environment.CurrentDirectory;

        /// <summary>Toasts, snackbars and notifications go here: the phone's screen.</summary>
        public static Action<string> Show { get; set; } = Console.WriteLine;

        /// <summary>Work for the main (UI) thread.</summary>
        public static readonly BlockingCollection<Action> MainLoop = new BlockingCollection<Action>();

        public static int MainThreadId { get; set; } = -1;

        public static void Post(Action action) => MainLoop.Add(action);

        /// <summary>The activity started for a result, waiting for the user.</summary>
        public static (int RequestCode, Content.Intent Intent)? PendingActivity { get; set; }

        /// <summary>The permissions asked for, waiting for the user.</summary>
        public static (int RequestCode, string[] Permissions)? PendingPermission { get; set; }

        /// <summary>The job the app scheduled.</summary>
        public static App.Job.JobInfo ScheduledJob { get; set; }

        public static string PathOf(string name) => Path.Combine(DataFolder, name);

        const string PermissionsFile = "granted_permissions";

        public static bool IsGranted(string permission) =>
            File.Exists(PathOf(PermissionsFile)) && File.ReadAllLines(PathOf(PermissionsFile)).Contains(permission);

        public static void Grant(IEnumerable<string> permissions) =>
            File.AppendAllLines(PathOf(PermissionsFile), permissions.Where(p => !IsGranted(p)));
    }
}
