/*
 * Contract for getting or saving an attachment, each asynchronously returning an AttachmentStore.
 */
using System.Threading.Tasks;

namespace Evbelio.Mobile.Attachments
{
    public interface IAttachment
    {
        Task<AttachmentStore> GetAttachement();
        Task<AttachmentStore> SaveAttachement(string Path);
    }
}
