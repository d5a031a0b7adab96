/*
 * Holds the user-facing error text shown when an attachment cannot be saved to the destination or
 * read out of a message.
 */
namespace Evbelio.Mobile.Constants
{
    internal class AttachmentPageStrings
    {
        public const string CannotSaveAttachement = "Unable to save attachment(s). Make sure Evbelio has permissions to the destination media";
        public const string CannotGetAttachementFromLetter = "Unable to retrieve attachment from message";
    }
}
