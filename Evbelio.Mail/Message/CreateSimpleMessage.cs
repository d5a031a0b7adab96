/*
 * Builds a signed envelope from one sender to one recipient. The constructor fixes the sender, the
 * recipient, an optional existing Envelope and the attachments. CreateLetter then makes a Letter
 * with a new id and UTC time and adds it to the envelope's letter roll. It then has the roll sign
 * the newest letter and the roll's end with the sender's signing key.
 */
using System.Collections.Generic;
using Chaos.NaCl;

namespace Evbelio.Mail.Message
{
    public class CreateSimpleMessage
    {

        public BasicIndividualProfile Sender { get; private set; }
        public BasicIndividualProfile Recipient { get; private set; }
       


        public Envelope Env {get; set;}
        public List<Attachment> SomeFiles { get; set; }

        public CreateSimpleMessage(
            BasicIndividualProfile sender,
            BasicIndividualProfile recipient,
            Envelope env,
            List<Attachment> files = null
            )
        {
            Sender = sender;
            Recipient = recipient;
            Env = env;
            SomeFiles = files;
        }

        public Envelope CreateNewEnvelope()
        {
            return
                    new Envelope()
                    {
                        Sender = Sender,
                        Recipients = new List<BasicIndividualProfile>() { Recipient }
                    };
        }
    
        public Envelope CreateLetter(string Subject, string Body, string SenderSigningSk)
        {
            // The local shadows the property: a supplied Env is changed in place, but a new
            // envelope from CreateNewEnvelope is not saved back, so the next call builds another.
            var Env = this.Env;  //reference

            if (Env == null)
            {
                Env = CreateNewEnvelope();
            }


            Env.Sender = Sender;

            // Sender and recipients are reset on every call, replacing whatever a supplied
            // envelope held; the new letter shares this same list.
            Env.Recipients = new List<BasicIndividualProfile>() { Recipient };

            if (Env.EnclosedLetterRoll == null) Env.EnclosedLetterRoll = new EncryptedLetterRoll();

            //Create the SignedLetter
            var letter = new SignedLetter() { InternalLetter = new Letter() };
            letter.InternalLetter.GenerateLetterId();
            letter.InternalLetter.Sender = Env.Sender;
            letter.InternalLetter.Recipients = Env.Recipients;
            letter.InternalLetter.Subject = Subject;
            letter.InternalLetter.Body = Body;
            letter.InternalLetter.Files = SomeFiles;
            letter.InternalLetter.GenerateLetterDateTime();

            //Store the SignedLetter
            if (Env.EnclosedLetterRoll.EnclosedLetter == null) Env.EnclosedLetterRoll.EnclosedLetter = new List<SignedLetter>();

            // Repeated calls on one supplied envelope grow its roll: after two calls it holds two
            // letters, and the second call passes EnclosedLetterLargestIndex() of the enlarged
            // list to SignLetter.
            Env.EnclosedLetterRoll.EnclosedLetter.Add(letter);

            //Sign the letter and the end of the letter
            Env.EnclosedLetterRoll.SignLetter(Env.EnclosedLetterRoll.EnclosedLetterLargestIndex(), SenderSigningSk);
            // The roll-end signature comes after the letter signature, on a roll that already
            // contains the new letter.
            Env.EnclosedLetterRoll.SignEndOfLetterRoll(SenderSigningSk);

            return Env;
        }
    }
}
