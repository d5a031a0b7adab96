/*
 * Defines the sqlite-net schema for stored messages. An abstract base holds the id, sender,
 * recipient, full body, a shorter partial body and the status flags. The received and sent
 * subclasses each map to their own table and add their own delivery timestamps.
 */
using SQLite;
using System;

namespace Evbelio.Mobile.SQLite
{
    public abstract class EvbelioMsgs
    {
        /// <summary>
        /// MsgId is the key that the read and write helpers use to look up, update and delete
        /// single messages.
        /// </summary>
        [PrimaryKey, Indexed, MaxLength(255)]
        public string MsgId { get; set; }
 
        [NotNull]
        [MaxLength(255)]
        public string EvbelioSenderId { get; set; }

        [NotNull]
        [MaxLength(255)]
        public string EvbelioRecipientId { get; set; }

        [NotNull]
        [MaxLength(int.MaxValue)]
        public string EvbelioMsg { get; set; }

        /// <summary>
        /// SQLiteWriteOperations fills this column from the full JSON through
        /// LetterDisplayOptimizer.GetLetterWithoutAttachments.
        /// </summary>
        [NotNull]
        [MaxLength(10*1024)] 
        public string EvbelioMsgPartial { get; set; }

        /// <summary>
        /// The write helpers set this to true on insert, and the mark-read updates set it to 0.
        /// </summary>
        public bool? IsNew { get; set; }

        public bool? IsFlag { get; set; }

        public bool? IsLetterValidated { get; set; }

        public bool? IsLetterRollValidated { get; set; }

        public DateTime? DateEnvelopeSent { get; set; }

        /// <summary>
        /// Stores the character length of the full JSON string kept in EvbelioMsg.
        /// </summary>
        public long EvbelioMsgLength { get; set; }

    }

    public class EvbelioReceivedMsgs : EvbelioMsgs
    {
        public DateTime? DateTimeSenderSentFromServer { get; set; }

        public DateTime? DateTimeServerAcceptedForRelayFromServer { get; set; }

        public DateTime? DateTimeRecipientReceived { get; set; }

        public DateTime? DateTimeConfirmationReceivedSentToServer { get; set; }
        }

    public class EvbelioSentMsgs : EvbelioMsgs
    {
        public DateTime? DateTimeSenderSent { get; set; }

        /// <summary>
        /// Null means the server has not accepted the message yet. GetFirstMessageWaitingToBeSent
        /// filters on this column, and MarkMessageSent fills it.
        /// </summary>
        public DateTime? DateTimeServerAccepted { get; set; }

        public DateTime? DateTimeRecipientReceivedFromServer { get; set; }
        }
}
