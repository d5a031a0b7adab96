/*
 * Holds comma-separated column lists for received and sent message rows. Each comes in a full form
 * and a form that names EvbelioMsgPartial in place of EvbelioMsg. Sent rows carry three
 * timestamps where received rows carry four.
 */
namespace Evbelio.Mobile.SQLite
{
    public class SQLiteConstants
    {
		//order of these arguments must match the order they appear in SQLiteReceivedMsgs.cs
		public static string ReceivedMsgsFieldNames = "MsgId,EvbelioSenderId,EvbelioRecipientId,EvbelioMsg,DateTimeSenderSentFromServer,DateTimeServerAcceptedForRelayFromServer,DateTimeRecipientReceived,DateTimeConfirmationReceivedSentToServer,IsNew,IsFlag,EvbelioMsgLength,IsLetterRollValidated,IsLetterValidated";
		/// <summary>
		/// Same columns and order as the full received list, with EvbelioMsgPartial fourth.
		/// </summary>
		public static string ReceivedMsgsFieldNamesWithPartialOnly = "MsgId,EvbelioSenderId,EvbelioRecipientId,EvbelioMsgPartial,DateTimeSenderSentFromServer,DateTimeServerAcceptedForRelayFromServer,DateTimeRecipientReceived,DateTimeConfirmationReceivedSentToServer,IsNew,IsFlag,EvbelioMsgLength,IsLetterRollValidated,IsLetterValidated";

		//order of these arguments must match the order they appear in SQLiteSentMsgs.cs
		public static string SentMsgsFieldNames = "MsgId,EvbelioSenderId,EvbelioRecipientId,EvbelioMsg,DateTimeSenderSent,DateTimeRecipientReceivedFromServer,DateTimeServerAccepted,IsNew,IsFlag,EvbelioMsgLength,IsLetterRollValidated,IsLetterValidated";
        /// <summary>
        /// Same columns and order as the full sent list, with EvbelioMsgPartial fourth.
        /// </summary>
        public static string SentMsgsFieldNamesWithPartialOnly = "MsgId,EvbelioSenderId,EvbelioRecipientId,EvbelioMsgPartial,DateTimeSenderSent,DateTimeRecipientReceivedFromServer,DateTimeServerAccepted,IsNew,IsFlag, EvbelioMsgLength,IsLetterRollValidated,IsLetterValidated";

    }
}
