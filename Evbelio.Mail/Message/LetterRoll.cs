/*
 * Keeps an ordered list of signed letters and makes or checks two kinds of signature over them:
 * one per letter over that letter's JSON, and a roll signature over the JSON list of inner letters
 * from the first up to a given letter, stored on that letter. Every payload is the Json.NET
 * serialization of Letter objects encoded as UTF-8, so signing and verifying need identical
 * serialization. Checks take either a base64 public key or each letter's embedded sender key.
 * Methods reading the last letter throw on an empty list, and all throw if EnclosedLetter is null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Evbelio.Mail.Message
{
    public class LetterRoll
    {
        public List<SignedLetter> EnclosedLetter { get; set; }

        public int EnclosedLetterCount()
        {
            return EnclosedLetter.Count;
        }

        public int EnclosedLetterLargestIndex()
        {
            // Returns -1 for an empty list, which makes callers indexing with it throw.
            return EnclosedLetter.Count - 1;
        }

        public void SignLetter(int index, string SkBase64)
        {
            // Signs only InternalLetter, so the wrapper's own signature fields never enter the
            // payload.
            EnclosedLetter[index].SenderLetterSignatureBase64 = Signer.Sign(System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(EnclosedLetter[index].InternalLetter)), System.Convert.FromBase64String(SkBase64));
        }

        public void SignEndOfLetterRoll(string SkBase64)
        {
            // Signs the whole current roll and stores the result on its last letter; calling this
            // after each append gives each letter a signature over the prefix ending at it, which
            // VerifyAllLetterRollSignatures expects.
            int IndexToLetterThatBalancesRoll = EnclosedLetterLargestIndex();
            byte[] Signingkey = System.Convert.FromBase64String(SkBase64);

            List<Letter> LetterRoll = EnclosedLetter.Select(il => il.InternalLetter).ToList();

            EnclosedLetter[IndexToLetterThatBalancesRoll].SenderLetterRollSignature = Signer.Sign(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(LetterRoll)), Signingkey);
        }

        public string LetterRollSignature()
        {
            return EnclosedLetter[EnclosedLetterLargestIndex()].SenderLetterRollSignature;
        }

        public bool VerifyLetterRollSignature(string SenderPublicKey)
        {
            int IndexToLetterThatBalancesRoll = EnclosedLetterLargestIndex();
            byte[] PublicSigningKeyBytes = System.Convert.FromBase64String(SenderPublicKey);

            List<Letter> LetterRoll = EnclosedLetter.Select(il => il.InternalLetter).ToList();

            // Checks only the last letter's roll signature against the full roll.
            return Signer.Verify(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(LetterRoll)), PublicSigningKeyBytes, System.Convert.FromBase64String(EnclosedLetter[IndexToLetterThatBalancesRoll].SenderLetterRollSignature));
        }

        public bool VerifyAllLettersSignatures(string SenderPublicKey)
        {
            // Starts false, so an empty roll reports failure; the loop stops at the first bad
            // signature.
            bool SuccessfulVerification = false;
            byte[] PublicSigningKeyBytes = System.Convert.FromBase64String(SenderPublicKey);

            foreach(var SignedLetterUnit in EnclosedLetter)
            {
                SuccessfulVerification = Signer.Verify(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(SignedLetterUnit.InternalLetter)), PublicSigningKeyBytes, System.Convert.FromBase64String(SignedLetterUnit.SenderLetterSignatureBase64));

                if(SuccessfulVerification == false)
                {
                    break;
                }
            }

            return SuccessfulVerification;
        }

        public bool VerifyAllLettersSignatures()
        {
            bool SuccessfulVerification = false;
            foreach (var SignedLetterUnit in EnclosedLetter)
            {
                // Uses the key inside each letter, so this proves each letter matches its own
                // declared sender key, not a key chosen by the caller.
                SuccessfulVerification = Signer.Verify(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(SignedLetterUnit.InternalLetter)), Convert.FromBase64String(SignedLetterUnit.InternalLetter.Sender.Ids.PublicSigningKeyBase64), Convert.FromBase64String(SignedLetterUnit.SenderLetterSignatureBase64));

                if (SuccessfulVerification == false)
                {
                    break;
                }
            }

            return SuccessfulVerification;
        }

        public bool VerifyAllLetterRollSignatures(string SenderPublicKey)
        {
            bool SuccessfulVerification = false;
            byte[] PublicSigningKeyBytes = System.Convert.FromBase64String(SenderPublicKey);

            List<Letter> LetterRoll = EnclosedLetter.Select(il => il.InternalLetter).ToList();

            for (int i = 0; i <= EnclosedLetterLargestIndex(); i++)
            {
                // With three letters: i=0 checks [L0] against letter 0's roll signature, i=1
                // [L0,L1] against letter 1's, i=2 all three against letter 2's.
                SuccessfulVerification = Signer.Verify(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(LetterRoll.GetRange(0, i + 1))), PublicSigningKeyBytes, Convert.FromBase64String(EnclosedLetter[i].SenderLetterRollSignature));

                if (SuccessfulVerification == false)
                {
                    break;
                }
            }

            return SuccessfulVerification;
        }

        public bool VerifyAllLetterRollSignatures(int LargestIndexToVerify = -1)
        {
            bool SuccessfulVerification = false;
            List<Letter> LetterRoll = EnclosedLetter.Select(il => il.InternalLetter).ToList();

            // -1, also used when no argument is passed, means the last index; other values are
            // used as is, so one past the end throws and -2 skips the loop, returning false.
            int IndexMaximum = (LargestIndexToVerify == -1) ? EnclosedLetterLargestIndex() : LargestIndexToVerify;

            for (int i = 0; i <= IndexMaximum; i++)
            {
                // Each prefix is checked with the sender key embedded in letter i.
                SuccessfulVerification = Signer.Verify(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(LetterRoll.GetRange(0, i + 1))), Convert.FromBase64String(EnclosedLetter[i].InternalLetter.Sender.Ids.PublicSigningKeyBase64), Convert.FromBase64String(EnclosedLetter[i].SenderLetterRollSignature));

                if (SuccessfulVerification == false)
                {
                    break;
                }
            }

            return SuccessfulVerification;
        }

        public string LetterRollJson()
        {
            // Serializes the wrappers, signatures included, unlike the signed payloads.
            return JsonConvert.SerializeObject(EnclosedLetter);
        }
    }
}
