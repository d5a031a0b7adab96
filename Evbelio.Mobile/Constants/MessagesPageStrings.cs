/*
 * User-facing status texts for the messages page: the server pull, the resend of unsent messages,
 * completion and connection failure, plus texts for a failed send, a local database read error,
 * missing delete privileges and an empty list.
 */
namespace Evbelio.Mobile.Constants
{
    public static class MessagesPageStrings
    {
        public const string StartedServerDataPull = "Checking messages...";
        public const string StartedSendAnyUnsentMessages = "Checking for unsent messages...";
        public const string ServerCommunicationCompleted = "Update completed";
        public const string ServerCommunicationFailed = "Unable to connect to Evbelio server";

        public const string FailedSendingMessage = "Unable to send message. Will try again later";

        public const string UnableToRefreshFromLocalDB = "Error. Unable to retrive messages from local database";

        public const string NotAuthorizedToDeleteMessages = "Unable to delete. Insufficient privileges";

		public const string NoMessagesInTheList = "No Messages Yet";
    }
}
