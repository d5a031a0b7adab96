/*
 * Packs data from one sender to one recipient into a SimpleTransportEnvelope. CreateLetter builds
 * or reuses an Envelope, adds a Letter with a fresh id to its EncryptedLetterRoll, and has the
 * roll sign it. CreateSTE and CreateSystemSTE then read the newest letter's base64 id and encrypt
 * the roll with the sender's secret and the recipient's public encryption key. They return the
 * ciphertext, id, profiles and send time. CreateSystemSTE carries Package as JSON in the letter
 * body, which MessageUnpack.UnpackBodyFromSystemMessage<T> deserializes back into T.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;

namespace Evbelio.Mail.Transport
{
    public class DataPackager<T>
    {

        public BasicIndividualProfile Sender { get; private set; }
        public BasicIndividualProfile Recipient { get; private set; }


        public List<Attachment> AttachedFiles { get; private set; }
        /// <summary>
        /// Set only by the constructor that takes an Envelope; while it is null, CreateLetter
        /// starts a new envelope.
        /// </summary>
        Envelope SuppliedEnvelope { get; set; }

        /// <summary>
        /// Set only by the first constructor; otherwise it stays default(T), and CreateSystemSTE
        /// serializes that as the JSON text null for reference types.
        /// </summary>
        T Package { get; set; }

        /// <summary>
        /// AttachedFiles stays null here, so letters from this packager have a null Files list.
        /// </summary>
        public DataPackager(BasicIndividualProfile sender, BasicIndividualProfile recipient, T Pack)
        {
            Sender = sender;
            Recipient = recipient;
            Package = Pack;
        }

        public DataPackager(
            BasicIndividualProfile sender,
            BasicIndividualProfile recipient,
            List<Attachment> files = null
            )
        {
            Sender = sender;
            Recipient = recipient;
            AttachedFiles = files;
        }

        public DataPackager(
            BasicIndividualProfile sender,
            BasicIndividualProfile recipient,
            Envelope Env,
            List<Attachment> files = null
            )
        {
            Sender = sender;
            Recipient = recipient;
            AttachedFiles = files;
            SuppliedEnvelope = Env;
        }

        Envelope CreateNewEnvelope()
        {
            return
                    new Envelope()
                    {
                        Sender = Sender,
                        Recipients = new List<BasicIndividualProfile>() { Recipient }
                    };
        }

        Envelope CreateLetter(string Subject, string Body, string SenderSigningSk)
        {
            // A supplied envelope is changed in place and keeps its earlier letters, so each call
            // adds one more letter to the same roll.
            var Env = SuppliedEnvelope ?? CreateNewEnvelope();

            Env.Sender = Sender;

            // Recipients is replaced by a one-item list even on a supplied envelope.
            Env.Recipients = new List<BasicIndividualProfile>() { Recipient };

            if (Env.EnclosedLetterRoll == null) Env.EnclosedLetterRoll = new EncryptedLetterRoll();

            //Create the SignedLetter
            var letter = new SignedLetter() { InternalLetter = new Letter() };
            letter.InternalLetter.GenerateLetterId();
            letter.InternalLetter.Sender = Env.Sender;
            letter.InternalLetter.Subject = Subject;
            letter.InternalLetter.Body = Body;
            letter.InternalLetter.Files = AttachedFiles;

            //Store the SignedLetter
            if (Env.EnclosedLetterRoll.EnclosedLetter == null) Env.EnclosedLetterRoll.EnclosedLetter = new List<SignedLetter>();

            // The letter is added before signing so that EnclosedLetterLargestIndex() is computed
            // on the enlarged list.
            Env.EnclosedLetterRoll.EnclosedLetter.Add(letter);

            //Sign the letter and the end of the letter
            Env.EnclosedLetterRoll.SignLetter(Env.EnclosedLetterRoll.EnclosedLetterLargestIndex(), SenderSigningSk);
            Env.EnclosedLetterRoll.SignEndOfLetterRoll(SenderSigningSk);

            return Env;
        }

        string CreateEncryptedLetterRoll(string Subject, string Body, string SenderSigningSk, string SenderCryptSK)
        {
            // Both keys arrive as base64; a malformed string throws FormatException, and a
            // recipient whose Ids is null throws NullReferenceException.
            return
                CreateLetter(Subject, Body, SenderSigningSk).EnclosedLetterRoll.GenerateEncryptedLetterRoll(Convert.FromBase64String(SenderCryptSK), Convert.FromBase64String(Recipient.Ids.PublicEncryptionKeyBase64));
        }

        public SimpleTransportEnvelope CreateSTE(string Subject, string Body, string SenderSigningSk, string SenderCryptSK)
        {
            //Get the Letter Roll as an Envelope
            var Env = CreateLetter(Subject, Body, SenderSigningSk);

            //Get a reference to the LetterId to be used for the Storage, Fetching, and Unpacking of this Message
            var LetterId = Env.EnclosedLetterRoll.EnclosedLetter[Env.EnclosedLetterRoll.EnclosedLetterLargestIndex()].InternalLetter.LetterIdBase64;

            var EncryptedLetterRoll =
                Env.EnclosedLetterRoll.GenerateEncryptedLetterRoll(Convert.FromBase64String(SenderCryptSK), Convert.FromBase64String(Recipient.Ids.PublicEncryptionKeyBase64));

            // Only the send time is stamped; the relay and receipt dates and ErrorMsg stay null.
            return new SimpleTransportEnvelope()
            {
                EnclosedEncryptedLetterRoll = EncryptedLetterRoll,
                LetterId = LetterId,
                Sender = Sender,
                Recipient = Recipient,
                DateEnvelopeSent = DateTime.UtcNow,
            };
        }

        public SimpleTransportEnvelope CreateSystemSTE(string SenderSigningSk, string SenderCryptSk)
        {
            // Subject is passed as null and the serialized Package becomes the body that the
            // receiver deserializes back into T.
            var DataPackToJson = JsonConvert.SerializeObject(Package);

            //Get the Letter Roll as an Envelope
            var Env = CreateLetter(null, DataPackToJson, SenderSigningSk);

            //Get a reference to the LetterId to be used for the Storage, Fetching, and Unpacking of this Message
            var LetterId = Env.EnclosedLetterRoll.EnclosedLetter[Env.EnclosedLetterRoll.EnclosedLetterLargestIndex()].InternalLetter.LetterIdBase64;

            var EncryptedLetterRoll = Env.EnclosedLetterRoll.GenerateEncryptedLetterRoll(Convert.FromBase64String(SenderCryptSk), Convert.FromBase64String(Recipient.Ids.PublicEncryptionKeyBase64));

            return new SimpleTransportEnvelope()
            {
                EnclosedEncryptedLetterRoll = EncryptedLetterRoll,
                LetterId = LetterId,
                Sender = Sender,
                Recipient = Recipient,
                DateEnvelopeSent = DateTime.UtcNow,
            };
        }
    }
}
