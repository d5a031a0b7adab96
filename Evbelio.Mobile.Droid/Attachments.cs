/*
 * Starts Android system pickers, one for choosing a file to attach and one for choosing a folder
 * to save into, and returns their asynchronous activity results as a task. Each call parks a fresh
 * TaskCompletionSource on the main activity, and its OnActivityResult handler completes that
 * source when the user returns. A second call made before the first returns replaces the stored
 * source.
 */
using System.Threading.Tasks;
using Evbelio.Mobile.Attachments;

[assembly: Xamarin.Forms.Dependency(typeof(Evbelio.Mobile.Droid.Attachments))]
namespace Evbelio.Mobile.Droid
{
    public class Attachments : IAttachment
    {
        public Task<AttachmentStore> GetAttachement()
        {
            Android.Content.Intent filesystemIntent = new Android.Content.Intent();
            // Any MIME type is accepted, and CategoryOpenable limits results to content that can
            // be opened as a stream, which the activity later reads.
            filesystemIntent.SetType("*/*");
            filesystemIntent.AddCategory(Android.Content.Intent.CategoryOpenable);
            filesystemIntent.SetAction(Android.Content.Intent.ActionGetContent);
            MainActivity.Instance.StartActivityForResult(Android.Content.Intent.CreateChooser(filesystemIntent, "Select Attachment"), MainActivity.PickAttachmentId);

            MainActivity.Instance.PickAttachmentCompletionSource = new TaskCompletionSource<Evbelio.Mobile.Attachments.AttachmentStore>();
            return MainActivity.Instance.PickAttachmentCompletionSource.Task;
        }

        public Task<AttachmentStore> SaveAttachement(string Path)
        {
            Android.Content.Intent filesystemIntent = new Android.Content.Intent(Android.Content.Intent.ActionOpenDocumentTree);
            // The file to copy is stored on the activity because the result callback only receives
            // the chosen directory tree URI.
            MainActivity.Instance.AttachmentFullPath = Path;
            MainActivity.Instance.StartActivityForResult(filesystemIntent, MainActivity.PickDirectoryForAttachementId);

            MainActivity.Instance.PickAttachmentCompletionSource = new TaskCompletionSource<Evbelio.Mobile.Attachments.AttachmentStore>();
            return MainActivity.Instance.PickAttachmentCompletionSource.Task;
        }
    }
}
