using System.Runtime.Serialization;
using Evbelio.Mail.Message;

namespace Evbelio.Mail.Transport
{
    [DataContract]
    public class TransportContactsMessageResult
    {
        /// <summary>
        /// Unverified User ContactObject
        /// </summary>
        [DataMember]
        public ContactsInviteMessage UnsuccessfulResult { get; set; }

        /// <summary>
        /// Verified, NOT messaged, by the user.
        /// </summary>
        [DataMember]
        public bool? Success { get; set; }

        [DataMember]
        public string SuccessMessage { get; set; }

        [DataMember]
        public string ErrorMsg { get; set; }

    }
}
