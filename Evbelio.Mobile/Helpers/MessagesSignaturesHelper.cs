/*
 * Builds the signature-verification view for a stored letter roll, received or sent as chosen by
 * IsModeReciving. The full raw record is loaded through DataPuller, deserialized into an Envelope,
 * and each enclosed letter becomes one MessageSignaturesViewModel. Two checks run per letter: its
 * own signature and the roll signature chain checked at that letter's position, each shown as a
 * success or failure icon.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evbelio.Mobile.DataPuller;
using System.Linq;
using Newtonsoft.Json;
using Evbelio.Mail.Message;
using Evbelio.Mobile.FrontFacing;
using Evbelio.Mobile.SQLite;

namespace Evbelio.Mobile.Helpers
{
    public class MessagesSignaturesHelper
    {
        /// <summary>
        /// Image file names shown for a passed or failed check.
        /// </summary>
        const string IconSourceValidateSuccess = "checked.png";
        const string IconSourceValidateFailure = "cancel.png";
        public static async Task<List<MessageSignaturesViewModel>> GetMsgsSignaturesLetterRoll(string MessageId, bool IsModeReciving)
        {
            var DBLetterRoll = await DataPuller.DataPuller.PullSingleLetterRollLocalRawFull(MessageId, IsModeReciving);

            // Deserialization and signature verification run on the thread pool.
            return await Task.Run(() =>
            {
                    var env       = JsonConvert.DeserializeObject<Envelope>(DBLetterRoll.EvbelioMsg);
                    // The index i is the letter's position in the roll and is handed to
                    // VerifyAllLetterRollSignatures.
                    return env.EnclosedLetterRoll.EnclosedLetter.Select((l, i) =>
                    {
                            // Missing names become empty strings; a null Sender itself would
                            // throw.
                            var Sender    = l.InternalLetter.Sender.UnverifiedFullName       ?? "";
                            // Recipients are joined with commas, null names as empty, and a null
                            // list gives an empty string.
                            var Recipient = l.InternalLetter.Recipients == null ? "" : string.Join(",", l.InternalLetter.Recipients?.Select(s => s.UnverifiedFullName ?? ""));
                            var SigVerifiedRoll   = env.EnclosedLetterRoll.VerifyAllLetterRollSignatures(i) ? IconSourceValidateSuccess : IconSourceValidateFailure;
                            var SigVerifiedLetter = l.VerifyLetterSignature() ? IconSourceValidateSuccess : IconSourceValidateFailure;
               
                               // The letter date is converted to local time and formatted with the
                               // default ToString; the raw base64 signatures and the sender's
                               // public signing key are passed through for display.
                               return new MessageSignaturesViewModel()
                            {
                                DateTimeOfLetter = (TimeConverter.GetLocalTime(l.InternalLetter.DateOfLetter)).ToString(),
                                SenderName = Sender,
                                RecipientName = Recipient,
                                LetterRollSignatureBase64 = l.SenderLetterRollSignature,
                                LetterSignatureBase64 = l.SenderLetterSignatureBase64,
                                PKSignBase64 = l.InternalLetter.Sender.Ids.PublicSigningKeyBase64,
                                IconSourceVerfiedLetterSignature = SigVerifiedLetter,
                                IconSourceVerifiedLetterRollSignature = SigVerifiedRoll
                            };
                    }).ToList();
            });
        }
    }
}
