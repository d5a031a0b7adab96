/*
 * Reply status texts: one for when only some recipients are found, one for when none are.
 */
namespace Evbelio.Mobile.Constants
{
    public static class ReplyMessagePageStrings
    {
        public const string NotAllReplyRecipientsFound = "Sending - not all recipients found";
        public const string NoReplyRecipientsFound = "Cannot send - not recipients found";
    }
}
