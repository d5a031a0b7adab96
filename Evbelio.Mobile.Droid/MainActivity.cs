/*
 * Main Android activity that hosts the Xamarin.Forms app and acts as the hub for platform
 * callbacks. OnCreate publishes the instance statically, loads the app, schedules the periodic
 * background pull job and reads the push token. Helper classes start system screens with the
 * request codes defined here and park a task source or callback on the instance. OnActivityResult
 * and OnRequestPermissionsResult route each result by code back to the attachment task, the
 * biometric callbacks or the contacts loader.
 */
using System;
using Android.App;
using Android.App.Job;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Webkit;
using System.IO;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Provider;
using Android.Support.V4.Content;
using Android.Content;
using Android.Net;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Evbelio.Mobile.Attachments;
using System.Threading.Tasks;
using Firebase.Iid;
using Android.Views;

namespace Evbelio.Mobile.Droid
{
	[Activity(Label = "Evbelio Mail", Icon = "@mipmap/ic_shortcut", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		/// <summary>
		/// These request codes tell OnActivityResult and OnRequestPermissionsResult which screen
		/// returned, so each must stay unique.
		/// </summary>
		public readonly static int PickAttachmentId = 1000;
		public readonly static int PickDirectoryForAttachementId = 1001;
		public readonly static int BioMetricsLoginScanId = 1002;
		public readonly static int BioMetricsSetupScanId = 1003;
		public readonly static int ContactLoaderSetupId = 1004;

		/// <summary>
		/// Set in OnCreate. The helper classes reach the activity only through this property, so
		/// they need OnCreate to have run first.
		/// </summary>
		public static MainActivity Instance { get; private set; } = null;

		/// <summary>
		/// Full path of the local file to copy, written by Attachments.SaveAttachement before the
		/// folder picker opens.
		/// </summary>
		public string AttachmentFullPath { get; set; }
		/// <summary>
		/// Both attachment flows share this source, and whichever picker returns completes it.
		/// </summary>
		public TaskCompletionSource<Evbelio.Mobile.Attachments.AttachmentStore> PickAttachmentCompletionSource { get; set; }
        internal BioMetrics BioMetricsInstance { get; set; }
        internal ContactsLoader ContactsLoaderInstance { get; set; }

        /// <summary>
        /// UTC time of the last interaction, initialised when the type loads; LastUserInteraction
        /// reads it.
        /// </summary>
        public static DateTime LastUserInteraction = DateTime.UtcNow;

        /// <summary>
        /// OnCreate replaces this with the token reported by Firebase, which can be null if no
        /// token is available yet.
        /// </summary>
        public static string PushNotificationId = string.Empty;

        /// <summary>
        /// Fixed job id, so scheduling again with the same id replaces the existing job rather than
        /// adding another.
        /// </summary>
        public readonly static int BackgroundServiceJobId = 1212;

        protected override void OnCreate(Bundle bundle)
		{
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;

			base.OnCreate(bundle);
			// Set after base.OnCreate and before LoadApplication, so app code that uses the
			// platform services during start-up finds the activity.
			MainActivity.Instance = this;

			global::Xamarin.Forms.Forms.Init(this, bundle);
			LoadApplication(new App());

            // setup background job and device tokenID/PushNotification
            JobScheduler jobScheduler = (JobScheduler)GetSystemService(Context.JobSchedulerService);
            jobScheduler.Schedule(BackgroundServiceBuilder.SetupService(this, BackgroundServiceJobId));
            PushNotificationId = FirebaseInstanceId.Instance.Token;
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			if (requestCode == PickAttachmentId)
			{
				ProcessAttachmentPicker(resultCode, data);
				return;
			}

			if (requestCode == PickDirectoryForAttachementId)
			{
				ProcessAttachmentSaver(resultCode, data);
				return;
			}

			if (requestCode == BioMetricsLoginScanId)
			{
				// Any result other than Ok, cancel included, counts as a failed confirmation.
				bool IsUserAuthenticated = resultCode == Result.Ok;
                BioMetricsInstance?.IsUserAuthenticatedForLogin?.Invoke(IsUserAuthenticated);
                return;
			}

			if (requestCode == BioMetricsSetupScanId)
			{
				bool IsUserAuthenticated = resultCode == Result.Ok;
				BioMetricsInstance?.IsUserAuthenticatedForSetup?.Invoke(IsUserAuthenticated);
				return;
			}
		}

		void ProcessAttachmentPicker(Result resultCode, Intent data)
		{
			if (resultCode == Result.Ok && (data != null))
			{
				Android.Net.Uri uri = data.Data;
				// A null projection returns all columns; the display name and size come from
				// OpenableColumns, which the picker's openable category asks providers to supply.
				ICursor returnCursor = ContentResolver.Query(uri, null, null, null, null);

				int nameIndex = returnCursor.GetColumnIndex(Android.Provider.OpenableColumns.DisplayName);
				int sizeIndex = returnCursor.GetColumnIndex(Android.Provider.OpenableColumns.Size);

				returnCursor.MoveToFirst();

                long FileSize = returnCursor.GetLong(sizeIndex);
                string FileName = returnCursor.GetString(nameIndex);
                returnCursor.Close();

                // The stream is opened from the URI and left open for the caller to read and
                // dispose.
                AttachmentStore StorageObj = new AttachmentStore()
                {
                    FileName = FileName,
                    FileSize = FileSize,
                    FileStream = ContentResolver.OpenInputStream(uri)
                };

				PickAttachmentCompletionSource.SetResult(StorageObj);
			}
			else
			{
				// A cancelled picker or a missing intent completes the task with null.
				PickAttachmentCompletionSource.SetResult(null);
			}
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			if (requestCode == ContactLoaderSetupId)
			{
				// An empty results array means the request was interrupted, and it is treated as
				// denied.
				if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
				{
					ContactsLoaderInstance?.IsContactsListAvailable?.Invoke(true);
                }
                else
                {
                    ContactsLoaderInstance?.IsContactsListAvailable?.Invoke(false);
                }

                return;
			}
		}

		/// <summary>
		/// Runs as async void from OnActivityResult. Exceptions inside the copy are caught below
		/// and turn into a null result.
		/// </summary>
		async void ProcessAttachmentSaver(Result resultCode, Intent data)
		{
			if (resultCode == Result.Ok && (data != null))
			{
				Android.Net.Uri uri = data.Data;

				// migrating to document file: https://medium.com/androiddevelopers/storage-access-framework-practices-and-gotchas-c4d38dd14035
				// still need tree: https://stackoverflow.com/questions/45410721/android-cant-create-file-with-extension/45427268
				DocumentFile df = DocumentFile.FromTreeUri(this, uri);

				// Only the file name is kept, and the new document is created under that name
				// inside the chosen tree.
				string NewFileNameStripped = System.IO.Path.GetFileName(AttachmentFullPath);
				Stream OutputStream = null;
				DocumentFile NewFile = null;
				bool Success = false;

                Evbelio.Mobile.Attachments.AttachmentStore AttachmentReturn = new AttachmentStore()
                {
                    FileName = "",
                    FileSize = -1,
                    FileStream = null
                };

				try
				{
					// Creates the target document in the chosen folder, with a MIME type looked up
					// from the source file's extension.
					NewFile = df.CreateFile(Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(System.IO.Path.GetExtension(AttachmentFullPath)), NewFileNameStripped);
					OutputStream = ContentResolver.OpenOutputStream(NewFile.Uri);

					using (FileStream OldFile = File.OpenRead(AttachmentFullPath))
					{
						await OldFile.CopyToAsync(OutputStream);
					}

					Success = true;
				}
				catch (Exception ex)
				{
					// ignore
					System.Console.Write(ex.ToString());
				}
				finally
				{
					// Closed whether the copy finished or threw.
					OutputStream?.Close();
				}

				if (Success)
				{
					// The returned name is the path part of the new document's content URI, not a
					// file-system path. The size stays -1 and no stream is given.
					AttachmentReturn.FileName = NewFile?.Uri?.Path;
					PickAttachmentCompletionSource.SetResult(AttachmentReturn);
				}
				else
				{
					PickAttachmentCompletionSource.SetResult(null);
				}
			}
			else
			{
				PickAttachmentCompletionSource.SetResult(null);
			}
		}

		public override void OnUserInteraction()
		{
			base.OnUserInteraction();

			// update last recorded time the user has interacted with the app
			LastUserInteraction = DateTime.UtcNow;
		}
	}
}
