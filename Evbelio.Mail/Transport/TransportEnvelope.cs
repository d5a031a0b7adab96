/*
 * Transport form with the letter roll and all three dates held as plain strings, without data
 * contract attributes.
 */
namespace Evbelio.Mail.Transport
{
    public class TransportEnvelope
    {
        public BasicIndividualProfile Sender { get; set; }

        public BasicIndividualProfile Recipient { get; set; }

        public string EnclosedLetterRoll { get; set; }

        public string DateEnvelopeSent { get; set; }

        public string DateEnvelopeRelayedbyServer { get; set; }

        public string DateEnvelopeReceivedByRecipient { get; set; }
    }
}
