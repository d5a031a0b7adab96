/*
 * An attachment's file name and size in bytes, without its content.
 */
namespace Evbelio.Mail.Message
{
    public class BareAttachment
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
    }
}
