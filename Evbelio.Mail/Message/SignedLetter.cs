/*
 * Pairs a letter with its own signature and its roll signature; VerifyLetterSignature checks the
 * first against the sender key embedded in the letter, rebuilding LetterRoll.SignLetter's UTF-8
 * Json.NET payload.
 */
using Newtonsoft.Json;
using System;
using System.Text;

namespace Evbelio.Mail.Message
{
    public class SignedLetter
    {
        public Letter InternalLetter { get; set; }

        public string SenderLetterRollSignature { get; set; }

        public string SenderLetterSignatureBase64 { get; set; }

        public bool VerifyLetterSignature()
        {
            return Signer.Verify(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(InternalLetter)), Convert.FromBase64String(InternalLetter.Sender.Ids.PublicSigningKeyBase64), Convert.FromBase64String(SenderLetterSignatureBase64));
        }
    }
}
