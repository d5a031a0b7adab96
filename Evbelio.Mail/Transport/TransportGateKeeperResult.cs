/*
 * Serializable outcome with a nullable success flag and an error message.
 */
using System.Runtime.Serialization;
using Evbelio.Mail.Message;

namespace Evbelio.Mail.Transport
{
    [DataContract]
    public class TransportGateKeeperResult
    {

        [DataMember]
        public bool? Success { get; set; }

        [DataMember]
        public string ErrorMsg { get; set; }
    }
}
