/*
 * User-facing texts for message creation: a progress text while recipients are checked, and
 * send-failure texts for an unavailable server, a bad phone format and unknown errors.
 */
namespace Evbelio.Mobile.Constants
{
    public static class CreateMessagePageStrings
    {
		public const string CheckingForRecipientsText = "Checking recipients...";
		public const string UnableToSendServerNotAvailable = "Unable to send. Server not available";
        public const string UnableToSendPhoneNumberNotValid = "Unable to send. Check phone number format";
		public const string UnableToSendInviteUnknownError = "Unable to send invitations. Unknown error";
		public const string UnableToSendUnknownError = "Unable to send. Unknown error";
    }
}
