/*
 * An attachment's name and size plus the file content as a base64 string.
 */
namespace Evbelio.Mail.Message
{
    public class Attachment : BareAttachment
    {
        public string FileInBase64String { get; set; }
    }
}
