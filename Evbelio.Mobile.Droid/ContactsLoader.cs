/*
 * Loads the device's phone contacts through a CursorLoader query of phone-number rows and returns
 * them as a task. GetContacts creates the task and a callback. If the read-contacts permission is
 * already granted the callback runs on a worker thread; otherwise a permission request is made and
 * MainActivity.OnRequestPermissionsResult invokes it. When permission is granted the callback
 * starts the loader, and DeliverResult turns cursor rows into contact records and completes the
 * task; a denial completes it with null.
 */
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evbelio.Mobile.SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(Evbelio.Mobile.Droid.ContactsLoader))]
namespace Evbelio.Mobile.Droid
{
    public class ContactsLoader : Android.Support.V4.Content.CursorLoader, IContactsLoader
    {
        static Android.Net.Uri uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
        /// <summary>
        /// Order matters: selection reads index 0, DeliverResult reads 1 and 2, and sortBy uses 3,
        /// so the query returns display name, normalized number and lookup key sorted by lookup
        /// key.
        /// </summary>
        static string[] projection = new string[] { ContactsContract.CommonDataKinds.Phone.InterfaceConsts.HasPhoneNumber, ContactsContract.Data.InterfaceConsts.DisplayName, ContactsContract.CommonDataKinds.Phone.NormalizedNumber, ContactsContract.Contacts.InterfaceConsts.LookupKey };
        /// <summary>
        /// Builds the clause "&lt;has-phone-number column&gt;=1", so only rows with a phone number
        /// match.
        /// </summary>
        static string selection = (projection[0] + "=" + 1);
        static string sortBy = projection[3];

        internal Action<bool> IsContactsListAvailable;
        /// <summary>
        /// Completed either by DeliverResult or with null on denial, and replaced on each
        /// GetContacts call.
        /// </summary>
        TaskCompletionSource<List<EvbelioContacts>> taskCompletionSource { get; set; }

        /// <summary>
        /// Registering on the activity lets the permission result reach IsContactsListAvailable.
        /// </summary>
        public ContactsLoader() : base(MainActivity.Instance, uri, projection, selection, null, sortBy)
        {
            MainActivity.Instance.ContactsLoaderInstance = this;
        }

        public Task<List<EvbelioContacts>> GetContacts()
        {
            taskCompletionSource = new TaskCompletionSource<List<EvbelioContacts>>();

            IsContactsListAvailable = new Action<bool>(b =>
            {
                if (b)
                {
                    FillContacts();
                }
                else
                {
                    taskCompletionSource.SetResult(null);
                }
            });

            // Both the permission prompt and the immediate load depend on this single check, so
            // exactly one of the two paths runs per call.
            bool AllGranted = CheckPermissionsSimple();

            if (!AllGranted)
            {
                CheckPermissions();
            }

            if (AllGranted)
            {
                // The callback is invoked on a thread-pool thread rather than inline.
                System.Threading.Tasks.Task.Run(() => IsContactsListAvailable(true));
            }

            return taskCompletionSource.Task;
        }

        bool CheckPermissionsSimple()
        {
            return ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.ReadContacts) == Android.Content.PM.Permission.Granted;
        }

        void CheckPermissions()
        {
            if (ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.ReadContacts) != Android.Content.PM.Permission.Granted)
            {
                // If the user has denied the permission before, an indefinite snackbar explains
                // the need and requests permission only once OK is tapped.
                if (ActivityCompat.ShouldShowRequestPermissionRationale(MainActivity.Instance, Android.Manifest.Permission.ReadContacts))
                {
                    Snackbar.Make(MainActivity.Instance.CurrentFocus, "We need your permission to access Contacts", Snackbar.LengthIndefinite).SetAction("OK", (v) =>
                    {
                        ActivityCompat.RequestPermissions(MainActivity.Instance, new string[] { Android.Manifest.Permission.ReadContacts }, MainActivity.ContactLoaderSetupId);
                    }).Show();
                }
                else
                {
                    // The answer arrives in MainActivity.OnRequestPermissionsResult under
                    // ContactLoaderSetupId.
                    ActivityCompat.RequestPermissions(MainActivity.Instance, new string[] { Android.Manifest.Permission.ReadContacts }, MainActivity.ContactLoaderSetupId);
                }
            }
        }

        private void FillContacts()
        {
            // StartLoading triggers OnStartLoading, which forces a load; the query runs in the
            // background and ends in DeliverResult.
            base.StartLoading();
        }

        public override void CancelLoadInBackground()
        {
            base.CancelLoadInBackground();
        }

        protected override void OnStartLoading()
        {
            base.OnStartLoading();
            // Forces a fresh query on each start, even when the base class has already delivered a
            // cached cursor.
            this.ForceLoad();
        }

        protected override void OnStopLoading()
        {
            base.OnStopLoading();
        }

        protected override void OnForceLoad()
        {
            base.OnForceLoad();
        }

        public override async void DeliverResult(ICursor cursor)
        {
            // Every row becomes a contact stamped with the current UTC time, and an empty cursor
            // yields an empty list rather than null.
            List<EvbelioContacts> contactList = new List<EvbelioContacts>();

            await Task.Run(() =>
            {
                if (cursor.MoveToFirst())
                {
                    do
                    {
                        contactList.Add(new EvbelioContacts()
                        {
                            CompoundName = cursor.GetString(cursor.GetColumnIndex(projection[1])),
                            PhoneNumber = cursor.GetString(cursor.GetColumnIndex(projection[2])),
                            DateTimeAdded = DateTime.UtcNow
                        });
                    }
                    while (cursor.MoveToNext());
                }

                // The cursor is closed here after reading, so this method owns it once it is
                // delivered.
                if (!cursor.IsClosed)
                {
                    cursor.Close();
                }
            });

            // Runs after the worker task finishes and completes the request made by GetContacts.
            taskCompletionSource.SetResult(contactList);
        }
    }
}
