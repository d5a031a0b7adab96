using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Evbelio.Mail.Message;

namespace Evbelio.Mail.Transport
{
    public class MessageUnpack
    {

        public T UnpackBodyFromSystemMessage<T>(string JsonTransportEnvelope, string RecipientCryptSK, out BasicIndividualProfile MessageSender)
        {
            var TransportEnvelope = JsonConvert.DeserializeObject<SimpleTransportEnvelope>(JsonTransportEnvelope);

            return UnpackBodyFromSystemMessage<T>(TransportEnvelope, RecipientCryptSK, out MessageSender);
        }

        public T UnpackBodyFromSystemMessage<T>(SimpleTransportEnvelope JsonTransportEnvelopeObject, string RecipientCryptSK, out BasicIndividualProfile MessageSender)
        {

            MessageSender = JsonTransportEnvelopeObject.Sender;

            var TransportLetterRoll = GetLetterRollFromMessage(JsonTransportEnvelopeObject, RecipientCryptSK);

            //LetterRoll cannot be verified by server because server does not maintain Inidividual PKs.  This 
            //Server will send to client, and client can verify.

            //Verify Letters and Letter Roll, and the Clients PublicSigningKey to ensure the submitted envelope

            //Verify the Letters and LetterRoll against the claimed creator's PK

            if (TransportLetterRoll.VerifyAllLetterRollSignatures(-1) && TransportLetterRoll.VerifyAllLettersSignatures() && TransportLetterRoll.VerifyLetterRollSignature(JsonTransportEnvelopeObject.Sender.Ids.PublicSigningKeyBase64))
            {
                return
                    JsonConvert.DeserializeObject<T>(TransportLetterRoll.EnclosedLetter[TransportLetterRoll.EnclosedLetterLargestIndex()].InternalLetter.Body);
            }

            return default(T);
        }

        public string UnpackBodyFromSystemMessageRaw(SimpleTransportEnvelope JsonTransportEnvelopeObject, string RecipientCryptSK)
        {
            var TransportLetterRoll = GetLetterRollFromMessage(JsonTransportEnvelopeObject, RecipientCryptSK);

            //LetterRoll cannot be verified by server because server does not maintain Inidividual PKs.  This 
            //Server will send to client, and client can verify.

            //Verify Letters and Letter Roll, and the Clients PublicSigningKey to ensure the submitted envelope

            //Verify the Letters and LetterRoll against the claimed creator's PK

            if (TransportLetterRoll.VerifyAllLetterRollSignatures(-1) && TransportLetterRoll.VerifyAllLettersSignatures() && TransportLetterRoll.VerifyLetterRollSignature(JsonTransportEnvelopeObject.Sender.Ids.PublicSigningKeyBase64))
            {
                return TransportLetterRoll.EnclosedLetter[TransportLetterRoll.EnclosedLetterLargestIndex()].InternalLetter.Body;
            }

            return "";
        }


        public T UnpackMessage<T>(string JsonTransportEnvelope)
        {
            return JsonConvert.DeserializeObject<T>(JsonTransportEnvelope);
        }


        LetterRoll GetLetterRollFromMessage(SimpleTransportEnvelope JsonTransportEnvelopeObject, string RecipientCryptSK)
        {

            var SignedLetters = JsonConvert.DeserializeObject<List<SignedLetter>>(Crypt.Decrypt(JsonTransportEnvelopeObject.EnclosedEncryptedLetterRoll,
                                SharedSecret.GetSecret(Convert.FromBase64String(RecipientCryptSK), Convert.FromBase64String(JsonTransportEnvelopeObject.Sender.Ids.PublicEncryptionKeyBase64)), Convert.FromBase64String(JsonTransportEnvelopeObject.LetterId)));

            return new LetterRoll() { EnclosedLetter = SignedLetters };
        }

    }
}
