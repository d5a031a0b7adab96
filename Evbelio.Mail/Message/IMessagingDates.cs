/*
 * Three nullable envelope timestamps for sending, server relay acceptance and recipient receipt,
 * each optional independently.
 */
using System;

namespace Evbelio.Mail.Message
{
    public interface IMessagingDates
    {
        Nullable<DateTime> DateEnvelopeSent { get; set; }
        Nullable<DateTime> DateEnvelopeAcceptedForRelayByServer { get; set; }
        Nullable<DateTime> DateEnvelopeReceivedByRecipient { get; set; }
    }
}
