/*
 * Builds, signs, encrypts and uploads outgoing letters, and retries rows still waiting in the
 * local database. The public SendMessage and ReplyMessage methods parse recipient JSON and pass it
 * to the core SendMessage. That method creates the signed letter, either appends it to a stored
 * conversation roll or starts a new roll, and wraps it in an Envelope. SendToServerAndMark then
 * makes one encrypted transport copy per recipient, optionally records it, posts it and marks it
 * sent on success. Every send runs under one static semaphore and the AmIWorking flag, and every
 * key is read from OpenProfile.MultiUseProfile, which must be loaded first.
 */
using Chaos.NaCl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evbelio.Mail;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;
using Evbelio.Mobile.Attachments;
using Evbelio.Mobile.Helpers;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.SQLite;
using Xamarin.Forms;
using static Newtonsoft.Json.JsonConvert;

namespace Evbelio.Mobile.Messages
{
    public static class MessageSender
    {
        /// <summary>
        /// Admits one holder at a time, so SendToServerAndMark calls from new sends and from
        /// retries run one after another rather than in parallel.
        /// </summary>
        private static readonly SemaphoreSlim MessageSenderDoorMan = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Set while SendToServerAndMark is inside its send loop and cleared in its finally block;
        /// it is read and written only while the semaphore is held.
        /// </summary>
        private static bool AmIWorking { get; set; } = false;

        /// <summary>
        /// Loads a stored received message by id, deserializes its JSON into an Envelope and
        /// returns that envelope's letter roll, so a reply is appended to the same conversation.
        /// </summary>
        static async Task<EncryptedLetterRoll> PullMessageFromDB(string messageId)
        {
            EvbelioReceivedMsgs msg = await SQLiteReadOperations.GetItemAsync(messageId);
            Envelope envelope = DeserializeObject<Envelope>(msg.EvbelioMsg);
            return envelope.EnclosedLetterRoll;
        }

        /// <summary>
        /// This Generic method takes what's in the DB, and attempts to resend unsent messages.
        /// </summary>
        /// <returns></returns>
        public static async Task ProcessUnsentDBMessages(CancellationToken cancellation)
        {
            try
            {
                // Rows still waiting to be sent; each is handled by its own task below.
                var SentMessageQueue = await MessageSenderHelper.GetWaitingMessagesFromDB();

                // Task.WhenAll starts every task together, but the actual uploads still queue on
                // the semaphore inside SendToServerAndMark.
                await Task.WhenAll(SentMessageQueue.Select(async sentMsg =>
                {
                    Envelope env = await Task.Run(() => DeserializeObject<Envelope>(sentMsg.EvbelioMsg));

                    // Each waiting row is one recipient's copy
                    env.Recipients = env.Recipients.Where(r => r.Ids.EvbelioNumber == sentMsg.EvbelioRecipientId).ToList();

                    // The id of the letter at the roll's largest index becomes the transport
                    // LetterId, which MarkMessageSent receives when the upload succeeds.
                    string letterNonce = env.EnclosedLetterRoll.EnclosedLetter[env.EnclosedLetterRoll.
                        EnclosedLetterLargestIndex()].InternalLetter.LetterIdBase64;

                    try
                    {
                        // A null BasicLetter means no new id and no re-signing between copies, so
                        // the index 0 goes unused. Passing false stops the row from being written
                        // a second time. Any failure, including MessageSenderIsBusy, is dropped so
                        // the other rows still proceed.
                        await SendToServerAndMark(null, env, letterNonce, 0, cancellation, false);
                    }
                    catch { }

                    return;
                }));
            }
            catch { }
        }

        /// <summary>
        /// Swallows MessageSenderIsBusy, so a send that finds the sender busy ends quietly, while
        /// any other exception reaches the caller. Passing a null roll makes the core overload
        /// start a new conversation.
        /// </summary>
        private static async Task SendMessage(List<BasicIndividualProfile> MessageRecipients,
                                    ObservableCollection<AttachmentStore> Attachments,
                                    string MessageSubject,
                                    string MessageBody,
                                    CancellationToken cancellation = default)
        {
            try
            {
                await SendMessage(MessageRecipients, Attachments, MessageSubject, MessageBody, null, cancellation);
            }
            catch (MessageSenderIsBusy) { }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Entry point for a new message, with recipients given as a JSON array of
        /// BasicIndividualProfile; a null Attachments collection means no attachments.
        /// </summary>
        public static async Task SendMessage(string MessageRecipientsJson,
                                    ObservableCollection<AttachmentStore> Attachments,
                                    string MessageSubject,
                                    string MessageBody,
                                    CancellationToken cancellation = default)
        {
            await SendMessage(DeserializeObject<List<BasicIndividualProfile>>(MessageRecipientsJson),
                Attachments, MessageSubject, MessageBody, cancellation);
        }

        /// <summary>
        /// Loads the roll of the message being answered before sending. The busy case is swallowed
        /// as in SendMessage, while a failed lookup or a failed send propagates.
        /// </summary>
        static async Task ReplyMessage(List<BasicIndividualProfile> MessageRecipients,
                                    ObservableCollection<AttachmentStore> Attachments,
                                    string MessageSubject,
                                    string MessageBody,
                                    string replyToMessageId,
                                    CancellationToken cancellation = default)
        {
            try
            {
                await SendMessage(MessageRecipients, Attachments, MessageSubject, MessageBody,
                    await PullMessageFromDB(replyToMessageId), cancellation);
            }
            catch (MessageSenderIsBusy) { }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Entry point for a reply; recipients are JSON as in SendMessage, and replyToMessageId
        /// names a stored received message.
        /// </summary>
        public static async Task ReplyMessage(string MessageRecipientsJson,
                                    ObservableCollection<AttachmentStore> Attachments,
                                    string MessageSubject,
                                    string MessageBody,
                                    string replyToMessageId,
                                    CancellationToken cancellation = default)
        {
            await ReplyMessage(DeserializeObject<List<BasicIndividualProfile>>(MessageRecipientsJson),
                Attachments, MessageSubject, MessageBody, replyToMessageId, cancellation);
        }

        /// <summary>
        /// Core send path shared by new messages and replies; a null letterRoll means a fresh roll
        /// is built around the letter.
        /// </summary>
        private static async Task SendMessage(List<BasicIndividualProfile> MessageRecipients,
                                    ObservableCollection<AttachmentStore> Attachments,
                                    string MessageSubject,
                                    string MessageBody,
                                    EncryptedLetterRoll letterRoll,
                                    CancellationToken cancellation = default)
        {
            SignedLetter letter = await CreateLetter(Attachments, MessageBody, MessageSubject, MessageRecipients);

            if (letterRoll != null)
            {
                // If the stored roll's EnclosedLetter list is null, the new letter is not
                // appended.
                letterRoll.EnclosedLetter?.Add(letter);

                // The letter at the largest index is signed first and the roll end second, the
                // same order SendToServerAndMark repeats for each later recipient.
                letterRoll.SignLetter(letterRoll.EnclosedLetterLargestIndex(),
                    OpenProfile.MultiUseProfile.PrivateSigningKeyBase64);

                letterRoll.SignEndOfLetterRoll(OpenProfile.MultiUseProfile.PrivateSigningKeyBase64);
            }

            // Captured before any per-recipient regeneration; this is the id the first recipient's
            // copy carries.
            string letterNonce = letter.InternalLetter.LetterIdBase64;

            Envelope env = new Envelope()
            {
                Sender = new BasicIndividualProfile(OpenProfile.MultiUseProfile.Profile),
                Recipients = MessageRecipients,
                DateEnvelopeSent = DateTime.UtcNow,

                EnclosedLetterRoll = letterRoll ?? CreateMessage.GetLetterRoll(letter,
                    OpenProfile.MultiUseProfile.PrivateSigningKeyBase64)
            };

            // Kept so that SendToServerAndMark can re-sign exactly this letter after it changes
            // the letter's id.
            int LargestIndexOfLetterRoll = env.EnclosedLetterRoll.EnclosedLetterLargestIndex();

            // Here BasicLetter is non-null, so each further recipient gets a new letter id and
            // fresh signatures.
            await SendToServerAndMark(letter, env, letterNonce, LargestIndexOfLetterRoll, cancellation);
        }

        /// <summary>
        /// This method takes a series of intergration tasks, and is designed to ensure that private
        /// message communication attempts do take place before moving on to other tasks.
        /// </summary>
        /// <param name="env"></param>
        static async Task SendToServerAndMark(SignedLetter BasicLetter, Envelope env, string LetterNonce, int LargestIndexOfLetterRoll,
            CancellationToken cancellation = default, bool WriteSentEnvelopeToDB = true)
        {
            // Waits without the cancellation token, so a caller queued here cannot be cancelled
            // until the semaphore frees.
            await MessageSenderDoorMan.WaitAsync();

            // The semaphore is released before throwing so that later callers are not blocked; the
            // private SendMessage and ReplyMessage overloads catch this exception.
            if (AmIWorking)
            {
                MessageSenderDoorMan.Release();
                throw new MessageSenderIsBusy("");
            }

            WorkController(false);

            try
            {
                // One pass per recipient. With two recipients, the first copy uses the original id
                // and the second a newly generated id after re-signing.
                foreach (var recipient in env.Recipients)
                {
                    // The whole roll is encrypted separately for each recipient, using the
                    // sender's private encryption key and that recipient's public encryption key.
                    SimpleTransportEnvelope ste = new SimpleTransportEnvelope()
                    {
                        DateEnvelopeSent = DateTime.UtcNow,
                        EnclosedEncryptedLetterRoll = env.EnclosedLetterRoll.GenerateEncryptedLetterRoll(
                            Convert.FromBase64String(OpenProfile.MultiUseProfile.PrivateEncryptKeyBase64),
                            Convert.FromBase64String(recipient.Ids.PublicEncryptionKeyBase64)),
                        LetterId = LetterNonce,
                        Sender = new BasicIndividualProfile(OpenProfile.MultiUseProfile.Profile),
                        Recipient = new BasicIndividualProfile(recipient)
                    };

                    if (WriteSentEnvelopeToDB)
                    {
                        // Write
                        SQLiteWriteOperations writeOps = new SQLiteWriteOperations();
                        // Written before the upload is tried, so the row exists even when the
                        // upload fails or is skipped.
                        await writeOps.WriteSentMessage(env, LetterNonce, ste.Recipient.Ids.EvbelioNumber);
                    }

                    //Attempt to write the message to the server
                    if (await App.MainClientComMgr.InitializeHttpClient())
                    {
                        try
                        {
                            // Errors from the upload are swallowed, and the row then stays
                            // unmarked.
                            List<TransportResult> responses =
                                await App.MainClientComMgr.WriteMessageToServer(ste,
                                OpenProfile.MultiUseProfile.PrivateSigningKeyBase64,
                                OpenProfile.MultiUseProfile.PrivateEncryptKeyBase64, cancellation);

                            // Only the first result is checked, and a null list counts as failure;
                            // an empty list throws on the index and is swallowed by the catch
                            // below.
                            if (responses?[0].Success ?? false)
                            {
                                // Mark the message as sent in the DB
                                SQLiteWriteOperations writeOps = new SQLiteWriteOperations();
                                await writeOps.MarkMessageSent(ste.LetterId);
                            }
                        }
                        catch { }
                    }

                    ste = null;

                    // Prepare nonce for next recipient
                    if (BasicLetter != null)
                    {
                        // Generate the a new nonce to encrypt the next copy of the message
                        BasicLetter.InternalLetter.GenerateLetterId();

                        // Save the nonce
                        LetterNonce = BasicLetter.InternalLetter.LetterIdBase64;

                        // Resign the messages for the next recipient to complete
                        env.EnclosedLetterRoll.SignLetter(LargestIndexOfLetterRoll, OpenProfile.MultiUseProfile.PrivateSigningKeyBase64);
                        // After the id change the letter and the roll end are signed again, in
                        // that order, before the next copy is encrypted.
                        env.EnclosedLetterRoll.SignEndOfLetterRoll(OpenProfile.MultiUseProfile.PrivateSigningKeyBase64);
                    }
                }
            }
            catch (Exception) { throw; }
            finally
            {
                // Runs after success or failure and clears the flag before the semaphore is
                // released, so the next waiter finds it cleared.
                WorkController(true);
                MessageSenderDoorMan.Release();
            }
        }

        /// <summary>
        /// Copies from the stream's current position to its end into memory and returns the bytes;
        /// the source stream is not disposed here.
        /// </summary>
        static async Task<byte[]> GetBytesFromStream(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                await stream.CopyToAsync(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// A null attachments collection passes a null list to GenerateBasicLetter, while an empty
        /// collection passes an empty list.
        /// </summary>
        static async Task<SignedLetter> CreateLetter(ObservableCollection<AttachmentStore> attachments,
            string body, string subject, List<BasicIndividualProfile> Recipients)
        {
            List<Attachment> messageAttachments = null;
            if (attachments != null)
            {
                messageAttachments = new List<Attachment>();

                // Each file is read in full and Base64-encoded on a pool thread, one after another
                // in collection order.
                await Task.Run(async () =>
                {
                    foreach (AttachmentStore nextAttachment in attachments)
                    {
                        messageAttachments.Add(new Attachment()
                        {
                            FileInBase64String = Convert.ToBase64String(await GetBytesFromStream(
                                nextAttachment.FileStream)),
                            FileName = nextAttachment.FileName,
                            FileSize = nextAttachment.FileSize
                        });
                    }

                    return;
                });
            }

            // The sender is a new BasicIndividualProfile built from the open profile; recipients
            // are passed through unchanged.
            return global::Evbelio.Mail.Message.CreateLetter.GenerateBasicLetter(new BasicIndividualProfile(OpenProfile.MultiUseProfile.Profile), Recipients, subject, body, messageAttachments);
        }

        /// <summary>
        /// true clears AmIWorking and false sets it.
        /// </summary>
        static void WorkController(bool IsFinished)
        {
            if (IsFinished)
                AmIWorking = false;
            else
                AmIWorking = true;
        }
    }

    /// <summary>
    /// Thrown when SendToServerAndMark finds AmIWorking already set.
    /// </summary>
    public class MessageSenderIsBusy : Exception
    {
        public MessageSenderIsBusy(string message) : base(message) { }
    }
}
