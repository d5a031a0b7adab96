/*
 * Serializable summary of a stored message: sender and recipient as strings, letter id, nullable
 * size and an error message.
 */
using System.Runtime.Serialization;
using Evbelio.Mail.Message;

namespace Evbelio.Mail.Transport
{
    [DataContract]
    public class TransportPeekResult
    {
        [DataMember]
        public string Sender { get; set; }

        [DataMember]
        public string Recipient { get; set; }

        [DataMember]
        public string LetterId { get; set; }

        [DataMember]
        public long? LetterSize { get; set; }

        [DataMember]
        public string ErrorMsg { get; set; }

    }
}
