/*
 * Table and column names for stored messages, kept in one place for building SQL text.
 */
namespace Evbelio.Mail.Transport
{
    public static class TransportDBConstants
    {
        /// <summary>
        /// Square brackets quote the identifier; the profile table name below has none.
        /// </summary>
        public const string MessageTableName = @"[EvbelioMsg]";
        public const string MsgIdFieldName = @"MsgId";
        public const string EvbelioSenderIdFieldName = @"EvbelioSenderId";
        public const string EvbelioRecipientIdFieldName = @"EvbelioRecipientId";
        public const string EvbelioMsgFieldName = @"EvbelioMsg";

        public const string DateTimeSenderSentFieldName = @"DateTimeSenderSent";
        public const string DateTimeServerAcceptedFieldName = @"DateTimeServerAccepted";
        public const string DateTimeServerSentToRecipientFieldName = @"DateTimeServerSentToRecipient";
        public const string DateTimeRecipientReceivedFieldName = @"DateTimeRecipientReceived";
        public const string DateTimeRecipientConfirmationReceivedFieldName = @"DateTimeRecipientConfirmationReceived";

        public const string EvbelioMsgSizeFieldName = @"EvbelioMsgSize";

        /// <summary>
        /// Built once at type initialization from the const above, giving Order By
        /// DateTimeServerAccepted DESC; being static rather than const, it can be reassigned at run
        /// time.
        /// </summary>
        public static string EvbelioDefaultOrderBy = "Order By " + DateTimeServerAcceptedFieldName + " DESC";
    }
}
