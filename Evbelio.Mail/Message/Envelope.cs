/*
 * Sender, recipients and encrypted letter roll plus three optional dates; the shown builders fill
 * the first three and leave every date null.
 */
using System;
using System.Collections.Generic;

namespace Evbelio.Mail.Message
{
    public class Envelope : IMessagingDates
    {
        public BasicIndividualProfile Sender { get; set; }
        public List<BasicIndividualProfile> Recipients { get; set; }
        public EncryptedLetterRoll EnclosedLetterRoll { get; set; }
        public DateTime? DateEnvelopeSent { get; set; }
        public DateTime? DateEnvelopeAcceptedForRelayByServer { get; set; }
        public DateTime? DateEnvelopeReceivedByRecipient { get; set; }
    }
}
