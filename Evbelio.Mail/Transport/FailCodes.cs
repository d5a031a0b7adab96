/*
 * Transport failure codes; EnumMember marks each member for data contract serialization.
 */
using System.Runtime.Serialization;

namespace Evbelio.Mail.Transport
{
    [DataContract]
    public enum FailCodes
    {
        [EnumMember]
        GeneralError,
        [EnumMember]
        MessageWriteToDBFailed,
        [EnumMember]
        RequestedMessageNotFound
    }
}
