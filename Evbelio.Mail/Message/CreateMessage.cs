/*
 * Wraps signed letters in an EncryptedLetterRoll, then has the roll sign its newest letter and its
 * end with the sender's signing key, in that order.
 */
using Chaos.NaCl;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evbelio.Mail.Message
{
    public class CreateMessage
    {
        //Static Message Creator
        public static EncryptedLetterRoll GetLetterRoll(SignedLetter letter, string SenderSigningSk)
        {
            // A single letter becomes a one-item roll, so the largest index passed to SignLetter
            // is that letter's.
            var letterRoll = new EncryptedLetterRoll() { EnclosedLetter = new List<SignedLetter>() { letter } };

            letterRoll.SignLetter(letterRoll.EnclosedLetterLargestIndex(), SenderSigningSk);

            letterRoll.SignEndOfLetterRoll(SenderSigningSk);


            return letterRoll;
        }


        /// <summary>
        /// The caller's list becomes EnclosedLetter and NewLetter is added to it, so the caller's
        /// list grows by one letter; a null list throws at Add.
        /// </summary>
        public static EncryptedLetterRoll GetLetterRoll(List<SignedLetter> letters, SignedLetter NewLetter, string SenderSigningSk)
        {
            var letterRoll = new EncryptedLetterRoll();

            letterRoll.EnclosedLetter = letters;

            letterRoll.EnclosedLetter.Add(NewLetter);

            letterRoll.SignLetter(letterRoll.EnclosedLetterLargestIndex(), SenderSigningSk);

            letterRoll.SignEndOfLetterRoll(SenderSigningSk);


            return letterRoll;
        }
    }
}
