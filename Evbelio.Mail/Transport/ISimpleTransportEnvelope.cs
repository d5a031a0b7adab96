/*
 * Minimal envelope: sender, recipient, encrypted letter roll string, letter id.
 */
namespace Evbelio.Mail.Transport
{
    public interface ISimpleTransportEnvelope
    {
        BasicIndividualProfile Sender { get; set; }
        BasicIndividualProfile Recipient { get; set; }
        string EnclosedEncryptedLetterRoll { get; set; }
        string LetterId { get; set; }
    }
}
