/*
 * Invitation UI constants: the cancel and invite labels, the invitation message text, an error
 * icon file name, and texts reporting failed or successful sending of invitations.
 */
namespace Evbelio.Mobile.Contacts
{
    public static class InviteConstants
    {
        public const string UserTextItemCancel = "Cancel";
        public const string UserTextItemInvite = "Invite";

        public const string UserTextEvbelioMainInvite = "You're invited to use secure Evbelio Mail!";

        public const string IconSourceError = "cancel.png";

        public const string UserTextErrorSendingNotifications = "Unable to send invitation(s)";
        public const string UserTextSuccessNotifications = "Invitations Sent!";
    }
}
