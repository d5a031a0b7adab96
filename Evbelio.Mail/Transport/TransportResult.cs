/*
 * Serializable reply to a message operation: message id, result text, acceptance time, nullable
 * success flag and error message.
 */
using System;
using System.Runtime.Serialization;
using Evbelio.Mail.Message;

namespace Evbelio.Mail.Transport
{
    [DataContract]
    public class TransportResult
    {
        [DataMember]
        public string MessageId { get; set; }

        [DataMember]
        public string ResultString { get; set; }

        [DataMember]
        public DateTime? DatetimeMessageAccepted { get; set; }

        [DataMember]
        public bool? Success { get; set; }

        [DataMember]
        public string ErrorMsg { get; set; }

    }
}
