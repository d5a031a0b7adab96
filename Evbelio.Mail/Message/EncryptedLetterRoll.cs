/*
 * Encrypts the roll's JSON with a secret from the sender's private and recipient's public
 * encryption keys, passing the last letter's id; an empty roll throws.
 */
using Chaos.NaCl;

namespace Evbelio.Mail.Message
{
    public class EncryptedLetterRoll : LetterRoll
    {
        public string GenerateEncryptedLetterRoll(byte[] MyPrivateEncryptionKey, byte[] RecipientPublicEncryptionKey)
        {
            return Crypt.Encrypt(LetterRollJson(), SharedSecret.GetSecret(MyPrivateEncryptionKey, RecipientPublicEncryptionKey),
                        EnclosedLetter[EnclosedLetter.Count - 1].InternalLetter.LetterId);
        }
    }
}
