/*
 * Writes messages and invited contacts to the shared SQLite connection. Each received transport
 * envelope is decrypted with a shared secret derived from EncryptSk and the sender's public
 * encryption key. It is then rebuilt as a plain Envelope, serialized to JSON, signature-checked,
 * and the whole list is inserted in one batch. Sent envelopes are serialized and checked the same
 * way but are not decrypted. Both paths also store a second JSON copy made by
 * LetterDisplayOptimizer.GetLetterWithoutAttachments. The other methods run single UPDATE or
 * DELETE statements keyed by MsgId. The invite methods drop contacts whose phone numbers are
 * already stored and delete old invites by date.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evbelio.Mail;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;
using Evbelio.ServiceClient;
using Evbelio.Mobile.Messages;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace Evbelio.Mobile.SQLite
{
    public class SQLiteWriteOperations
    {
        /// <summary>
        /// This writes the latest checked-in mailbox contents to the local SQLite DB
        /// </summary>
        public async Task WriteReceivedMessages(List<SimpleTransportEnvelope> JsonSimpleTransportEnvelope, string EncryptSk)
        {
            // Conversion runs on a worker thread. If one envelope fails to decrypt or deserialize,
            // the whole batch faults before anything is inserted.
            List<EvbelioReceivedMsgs> ReceivedMessages = await TransportToMsgConvert(JsonSimpleTransportEnvelope, EncryptSk);

            //now write the inserts
            await SQLiteConnection.SQLiteDatabase.InsertAllAsync(ReceivedMessages);
        }

        /// <summary>
        /// This writes the sent message that was sent to one recipient
        /// </summary>
        public async Task WriteSentMessage(Envelope SentMessage, string messageId, string RecipientEvbelioId)
        {
            SQLiteAsyncConnection db = SQLiteConnection.SQLiteDatabase;

            // The record is built with IsNew set to true and DateTimeSenderSent set to now.
            // DateTimeServerAccepted stays null, so the message counts as waiting to be sent until
            // MarkMessageSent runs.
            EvbelioSentMsgs msg = await SentMsgFromTransportEnv(SentMessage, messageId, RecipientEvbelioId);

            //now write the inserts
            await db.InsertAsync(msg);
        }

        /// <summary>
        /// This writes the sent messages that was sent to one or more recipients
        /// </summary>
        public async Task WriteSentMessage(List<EvbelioSentMsgs> SentMessages)
        {
            //now write the inserts
            await SQLiteConnection.SQLiteDatabase.InsertAllAsync(SentMessages);
        }

        /// <summary>
        /// Marks a received message as read
        /// </summary>
        public async Task MarkReceivedMessageRead(string LetterId)
        {
            // The ? binds LetterId, and the nullable IsNew column gets 0 for false. An unknown id
            // updates no rows.
            var UpdateQuery = "Update EvbelioReceivedMsgs Set IsNew=0 Where MsgId=?";
            await SQLiteConnection.SQLiteDatabase.ExecuteAsync(UpdateQuery, LetterId);
        }

        /// <summary>
        /// Marks a sent message as read
        /// </summary>
        public async Task MarkSentMessageRead(string LetterId)
        {
            var UpdateQuery = "Update EvbelioSentMsgs Set IsNew=0 Where MsgId=?";
            await SQLiteConnection.SQLiteDatabase.ExecuteAsync(UpdateQuery, LetterId);
        }

        /// <summary>
        /// Records the time at which the server accepted a message waiting to be sent.
        /// </summary>
        public async Task MarkMessageSent(string LetterId)
        {
            // The table and column names are fixed literals placed in with string.Format, and only
            // the timestamp and the id are bound parameters. If no row matches the MsgId, nothing
            // changes.
            var UpdateQuery = string.Format("Update {0} Set {1}=? Where {2}=?",
                "EvbelioSentMsgs",
                "DateTimeServerAccepted",
                "MsgId"
                );
            // Stores UTC time, which matches the UTC stamps set when rows are created.
            await SQLiteConnection.SQLiteDatabase.ExecuteAsync(UpdateQuery, DateTime.UtcNow, LetterId);
        }
        /// <summary>
        /// Delete SENT message from local client db.
        /// </summary>
        public async Task DeleteSentMessage(string LetterId)
        {
            // Deleting an id that is not stored affects no rows and raises no error.
            var UpdateQuery = "Delete From EvbelioSentMsgs Where MsgId=?";
            await SQLiteConnection.SQLiteDatabase.ExecuteAsync(UpdateQuery, LetterId);
        }

        /// <summary>
        /// Delete RECEIVED message from local client db if the user deletes the received message.
        /// </summary>
        public async Task DeleteReceivedMessage(string LetterId)
        {
            var UpdateQuery = "Delete From EvbelioReceivedMsgs Where MsgId=?";
            await SQLiteConnection.SQLiteDatabase.ExecuteAsync(UpdateQuery, LetterId);
        }

        #region Utils

        /// <summary>
        /// Serialization and both signature checks run inside Task.Run. env.Sender and
        /// env.EnclosedLetterRoll must be non-null, or the returned task faults.
        /// </summary>
        private Task<EvbelioSentMsgs> SentMsgFromTransportEnv(Envelope env, string messageId, string RecipientEvbelioId)
        {
            return Task.Run(() =>
            {
                // One JSON string feeds the full body, the partial copy and the stored length, so
                // all three describe the same snapshot.
                string json = JsonConvert.SerializeObject(env);

                return new EvbelioSentMsgs
                {
                    DateTimeSenderSent = DateTime.UtcNow,
                    MsgId = messageId,
                    EvbelioRecipientId = RecipientEvbelioId,
                    EvbelioSenderId = env.Sender.Ids.EvbelioNumber,
                    EvbelioMsg = json,
                    EvbelioMsgPartial = GetPartialJsonFromEnvelope(json),
                    EvbelioMsgLength = json.Length,
                    IsLetterRollValidated = env.EnclosedLetterRoll.VerifyAllLetterRollSignatures(),
                    IsLetterValidated = env.EnclosedLetterRoll.VerifyAllLettersSignatures(),
                    DateEnvelopeSent = env.DateEnvelopeSent,
                    IsNew = true
                };
            });
        }

        /// <summary>
        /// Takes the id and the two server-side timestamps directly from the transport envelope.
        /// DateEnvelopeSent comes from the helper, which turns a null send date into
        /// DateTime.MinValue.
        /// </summary>
        private EvbelioReceivedMsgs ReceivedMsgFromTransportEnv(SimpleTransportEnvelope Ste, string EncryptSk)
        {
            SQLiteWriteValidateHelper helper = GetJsonEnvelope(Ste, EncryptSk);

            return new EvbelioReceivedMsgs
            {
                DateTimeRecipientReceived = DateTime.UtcNow,
                DateTimeServerAcceptedForRelayFromServer = Ste.DateEnvelopeAcceptedForRelayByServer,
                DateTimeSenderSentFromServer = Ste.DateEnvelopeSent,
                MsgId = Ste.LetterId,
                EvbelioRecipientId = Ste.Recipient.Ids.EvbelioNumber,
                EvbelioSenderId = Ste.Sender.Ids.EvbelioNumber,
                EvbelioMsg = helper.json,
                EvbelioMsgPartial = GetPartialJsonFromEnvelope(helper.json),
                EvbelioMsgLength = helper.json.Length,
                IsNew = true,
                IsLetterRollValidated = helper.IsLetterRollValid,
                IsLetterValidated = helper.IsLetterValid,
                DateEnvelopeSent = helper.DateEnvelopeSent
            };
        }

        private async Task<List<EvbelioReceivedMsgs>> TransportToMsgConvert(List<SimpleTransportEnvelope> JsonSimpleTransportEnvelope, string EncryptSk)
        {
            //this gets the json from the transport
            return await Task.Run(() =>
            {
                // Envelopes are converted in list order. An empty list gives an empty list, so the
                // batch insert writes nothing.
                return JsonSimpleTransportEnvelope.Select(e => ReceivedMsgFromTransportEnv(e, EncryptSk)).ToList();
            });
        }

        private SQLiteWriteValidateHelper GetJsonEnvelope(SimpleTransportEnvelope JsonTransportEnvelopeObject, string EncryptSk)
        {
            // EncryptSk, the sender's PublicEncryptionKeyBase64 and the LetterId must all be valid
            // Base64, and the decoded LetterId is the third argument to Crypt.Decrypt. The
            // decrypted text must be JSON for a list of SignedLetter.
            List<SignedLetter> letterRollProj = JsonConvert.DeserializeObject<List<SignedLetter>>(Crypt.Decrypt(
                JsonTransportEnvelopeObject.EnclosedEncryptedLetterRoll,
                SharedSecret.GetSecret(Convert.FromBase64String(EncryptSk), Convert.FromBase64String(JsonTransportEnvelopeObject.Sender.Ids.PublicEncryptionKeyBase64)),
                Convert.FromBase64String(JsonTransportEnvelopeObject.LetterId)));

            // Only the letter list is set on the new roll; its other members keep their default
            // values.
            EncryptedLetterRoll letterRoll = new EncryptedLetterRoll();
            letterRoll.EnclosedLetter = letterRollProj;

            // The rebuilt envelope lists only the one transport recipient and stamps
            // DateEnvelopeReceivedByRecipient with the current UTC time, so the stored JSON
            // includes that time.
            Envelope NonCryptoEnvelope = new Envelope
            {
                Sender = JsonTransportEnvelopeObject.Sender,
                Recipients = new List<BasicIndividualProfile> { JsonTransportEnvelopeObject.Recipient },
                DateEnvelopeAcceptedForRelayByServer = JsonTransportEnvelopeObject.DateEnvelopeAcceptedForRelayByServer,
                DateEnvelopeReceivedByRecipient = DateTime.UtcNow,
                DateEnvelopeSent = JsonTransportEnvelopeObject.DateEnvelopeSent,
                EnclosedLetterRoll = letterRoll
            };

            string json = JsonConvert.SerializeObject(NonCryptoEnvelope);

            // The signatures are checked on the rebuilt roll. The results only set flags and never
            // stop the record from being stored.
            return new SQLiteWriteValidateHelper
            {
                json = json,
                IsLetterRollValid = NonCryptoEnvelope.EnclosedLetterRoll.VerifyAllLetterRollSignatures(),
                IsLetterValid = NonCryptoEnvelope.EnclosedLetterRoll.VerifyAllLettersSignatures(),
                DateEnvelopeSent = JsonTransportEnvelopeObject.DateEnvelopeSent ?? default(DateTime)
            };
        }

        private string GetPartialJsonFromEnvelope(string DecryptedEnvelope)
        {
            // Passes the full JSON to LetterDisplayOptimizer.GetLetterWithoutAttachments and
            // serializes what it returns as the text kept in EvbelioMsgPartial.
            return JsonConvert.SerializeObject(LetterDisplayOptimizer.GetLetterWithoutAttachments(DecryptedEnvelope));
        }
        #endregion

        #region Invite Records
        /// <summary>
        /// Insert invited IDs to table
        /// </summary>
        public async Task InsertInviteRecords(List<EvbelioContacts> contacts)
        {
            try
            {
                // Every incoming contact is stamped with the current UTC time before filtering,
                // including ones later dropped. This changes the caller's objects, and
                // DeleteOldInviteRecords compares against this stamp.
                contacts.ForEach(c => c.DateTimeInvited = DateTime.UtcNow);

                //Exlude contacts that have already been invited
                var InvitedContacts = await SQLiteConnection.SQLiteDatabase.Table<EvbelioContacts>().ToListAsync();
                // Except drops any contact whose PhoneNumber is already in the table and also
                // removes duplicates within the list. For example, numbers A, A, B with A already
                // stored leave only B.
                var ContactsNotInvited = contacts.Except(InvitedContacts, new CompareContactItem());

                // Except runs lazily, so the phone-number comparison happens when InsertAllAsync
                // enumerates the result.
                await SQLiteConnection.SQLiteDatabase.InsertAllAsync(ContactsNotInvited);
            }
            catch (Exception)
            {
                // Rethrows the exception unchanged, keeping its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Delete all records on or older than NumberOfDaysToKeep
        /// </summary>
        public async Task DeleteOldInviteRecords(int NumberOfDaysToKeep)
        {
            // The cutoff is the current UTC time minus NumberOfDaysToKeep days. With 30, rows
            // invited 30 or more days ago are deleted. With 0, every row stamped up to now is
            // deleted, and a negative value moves the cutoff into the future.
            await SQLiteConnection.SQLiteDatabase.ExecuteAsync(CleanupOldInviteRecords(NumberOfDaysToKeep), DateTime.UtcNow.AddDays(-1 * NumberOfDaysToKeep));
        }

        /// <summary>
        /// Returns a fixed statement whose ? receives the cutoff time from DeleteOldInviteRecords.
        /// </summary>
        private string CleanupOldInviteRecords(int NumberOfDaysToKeep)
        {
            return string.Format("Delete From {0} Where {1} <= ?",
                "EvbelioContacts",
                "DateTimeInvited");
        }

        /// <summary>
        /// Two contacts are equal when their PhoneNumber strings match exactly, using
        /// case-sensitive ordinal comparison, and the hash uses the same field. GetHashCode needs a
        /// non-null PhoneNumber.
        /// </summary>
        public class CompareContactItem : IEqualityComparer<EvbelioContacts>
        {
            public bool Equals(EvbelioContacts x, EvbelioContacts y)
            {
                return x.PhoneNumber == y.PhoneNumber;
            }

            public int GetHashCode(EvbelioContacts obj)
            {
                return obj.PhoneNumber.GetHashCode();
            }
        }

        #endregion
    }
}
