/*
 * Serializable profile reply carrying the profile as a JSON string, a success flag and an error.
 */
using System.Runtime.Serialization;
using Evbelio.Mail.Message;

namespace Evbelio.Mail.Transport
{
    [DataContract]
    public class TransportProfileResult
    {
        [DataMember]
        public string ProfileJson { get; set; }

        [DataMember]
        public bool? Success { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }
    }
}
