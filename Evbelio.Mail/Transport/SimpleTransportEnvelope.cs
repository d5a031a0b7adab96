/*
 * Wire form of a sent message: the profiles, the encrypted letter roll as a string, the letter id
 * and delivery dates, serializable by data contract and by Json.NET as MessageUnpack uses it.
 */
using System;
using System.Runtime.Serialization;
using Evbelio.Mail.Message;

namespace Evbelio.Mail.Transport
{
    [DataContract]
    public class SimpleTransportEnvelope : Evbelio.Mail.Transport.ISimpleTransportEnvelope, Evbelio.Mail.Message.IMessagingDates
    {
        [DataMember]
        public BasicIndividualProfile Sender { get; set; }

        [DataMember]
        public BasicIndividualProfile Recipient { get; set; }

        [DataMember]
        public string EnclosedEncryptedLetterRoll { get; set; }

        /// <summary>
        /// Base64 letter id that MessageUnpack decodes to decrypt EnclosedEncryptedLetterRoll.
        /// </summary>
        [DataMember]
        public string LetterId { get; set; }

        [DataMember]
        public DateTime? DateEnvelopeSent { get; set; }
        
         [DataMember]
        public DateTime? DateEnvelopeAcceptedForRelayByServer { get; set; }

         [DataMember]
        public DateTime? DateEnvelopeReceivedByRecipient { get; set; }

         [DataMember]
         public string ErrorMsg { get; set; }
    }
}
