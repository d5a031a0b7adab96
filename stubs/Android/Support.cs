// Stand-in for the Android support libraries (V4.App, V4.Content, V4.Provider, Design.Widget),
// Android.Views, Android.Widget, Android.Manifest and Firebase.Iid: only the members the Android
// head calls. Permission requests, toasts and snackbars go to the phone (Android.Host.Phone).
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Host;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadContacts = "android.permission.READ_CONTACTS";
        }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object { }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string Text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text };

        public void Show() => Phone.Show("[toast] " + Text);
    }
}

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;

        string Text, ActionText;

        public static Snackbar Make(Views.View view, string text, int duration) => new Snackbar { Text = text };

        /// <summary>
        /// The click handler is dropped, so the snackbar's action can never run, unlike Android's,
        /// which calls it when the action is tapped.
        /// </summary>
        public Snackbar SetAction(string text, Action<Views.View> clickHandler)
        {
            ActionText = text;
            return this;
        }

        public void Show() => Phone.Show($"[snackbar] {Text} [{ActionText}]");
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Always false, so the app never shows a rationale; Android can give true once the user
        /// has denied the permission before.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Phone.PendingPermission = (requestCode, permissions);
    }

    public class NotificationCompat
    {
        public const int PriorityHigh = 1;

        public class Builder
        {
            readonly Notification Notification = new Notification();

            public Builder(Context context) { }

            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetContentTitle(string title) { Notification.Title = title; return this; }
            public Builder SetContentText(string text) { Notification.Text = text; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetPriority(int priority) => this;
            public Builder SetChannelId(string channelId) { Notification.ChannelId = channelId; return this; }
            public Builder SetNumber(int number) { Notification.Number = number; return this; }
            public Notification Build() => Notification;
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static global::Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) =>
            Phone.IsGranted(permission) ? global::Android.Content.PM.Permission.Granted : global::Android.Content.PM.Permission.Denied;
    }

    /// <summary>Loads a query's cursor off the main thread and delivers it on the main thread.</summary>
    public class CursorLoader : Java.Lang.Object
    {
        readonly Context Context;
        readonly Net.Uri Uri;
        readonly string[] Projection, SelectionArgs;
        readonly string Selection, SortOrder;

        public CursorLoader(Context context, Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            Context = context;
            Uri = uri;
            Projection = projection;
            Selection = selection;
            SelectionArgs = selectionArgs;
            SortOrder = sortOrder;
        }

        public Database.ICursor LoadInBackground() => Context.ContentResolver.Query(Uri, Projection, Selection, SelectionArgs, SortOrder);

        public void StartLoading() => OnStartLoading();

        public void ForceLoad() => OnForceLoad();

        public virtual void CancelLoadInBackground() { }

        protected virtual void OnStartLoading() { }

        protected virtual void OnStopLoading() { }

        protected virtual void OnForceLoad() =>
            Task.Run(LoadInBackground).ContinueWith(t => Phone.Post(() => DeliverResult(t.Result)));

        public virtual void DeliverResult(Database.ICursor cursor) { }
    }
}

namespace Android.Support.V4.Provider
{
    /// <summary>A document tree over a folder of this phone.</summary>
    public class DocumentFile : Java.Lang.Object
    {
        public Net.Uri Uri { get; private set; }

        public static DocumentFile FromTreeUri(Context context, Net.Uri treeUri) => new DocumentFile { Uri = treeUri };

        /// <summary>
        /// The MIME type is ignored, and an existing file of that name is emptied and reused, where
        /// Android's external storage provider may add an extension for the type and chooses a
        /// fresh name instead of overwriting.
        /// </summary>
        public DocumentFile CreateFile(string mimeType, string displayName)
        {
            string path = Path.Combine(Uri.Path, displayName);
            File.Create(path).Dispose();
            return new DocumentFile { Uri = Net.Uri.FromFile(path) };
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>This phone's push id: made once, kept in its data folder.</summary>
        public string Token
        {
            get
            {
                string file = Phone.PathOf("firebase_token");
                if (!File.Exists(file))
                    File.WriteAllText(file, Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(24)));
                return File.ReadAllText(file);
            }
        }
    }
}
