/*
 * Turns letters without attachment content, plus per-message database flags carried in
 * DataPullerHelper, into EvbelioMsgItem rows for list views. Flag states are stored as Color
 * values so views bind to them directly without a converter. GetLetterRollList maps every letter
 * of one roll and sorts the result by time. GetLetterRollItem maps a single letter and is also
 * used by DataPuller for the last letter of each roll. The observable variant wraps the sorted
 * list for binding.
 */
#nullable enable
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Evbelio.Mail;
using Evbelio.Mail.Message;
using Evbelio.Mobile.Helpers;
using Evbelio.Mobile.RegEx;
using Xamarin.Forms;

namespace Evbelio.Mobile.FrontFacing

{
    public static class MessageLists
    {

        /// <summary>
        /// Each pair gives the color for the true and false case of one item state used by
        /// GetLetterRollItem.
        /// </summary>
        public readonly static Color ColorValidationPassSuccess = Color.Green;
        public readonly static Color ColorValidationPassFailed = Color.Red;

        public readonly static Color ColorNewMessage = Color.Black;
        public readonly static Color ColorReadMessage = Color.Default;

        public readonly static Color ColorFlagMessage = Color.Orange;
        public readonly static Color ColorNoFlagMessage = Color.Default;

        public readonly static Color ColorLetterRollWithSingleMessage = Color.Default;
        public readonly static Color ColorLetterRollWithMultipleMessages = Color.Blue;

        public readonly static Color ColorLetterRollWithAttachments = Color.DarkOrange;
        public readonly static Color ColorLetterRollNoAttachments = Color.Default;

        #region "task based helper to cast to letter roll grid items (List<EvbelioMsgItem>)"

        public static async Task<List<EvbelioMsgItem>> GetLetterRollList(List<LetterWithoutAttachments> LetterRollWithoutAttachments, DataPullerHelper LetterRollHelper, bool IsRecipeintMode)
        {
            // Sorts ascending by DateOfLetter. The same helper is applied to every letter, so the
            // flags and validation state of the whole roll appear on each item.
            return await Task.Run(() => LetterRollWithoutAttachments.Select(l => GetLetterRollItem(l, LetterRollHelper, IsRecipeintMode)).OrderBy(i => i.Time).ToList());
        }


        public static EvbelioMsgItem GetLetterRollItem(LetterWithoutAttachments LetterWithoutAttachments, DataPullerHelper LetterRollHelper, bool IsRecipeintMode)
        {
            // In recipient mode this shows the sender's name. Otherwise it joins the names of
            // recipients whose EvbelioNumber equals RecipientEvbelioId: with recipients A (id 1)
            // and B (id 2) and RecipientEvbelioId 2, the result is "B". Null recipients give an
            // empty string.
            string SpecificRecipient = IsRecipeintMode ? LetterWithoutAttachments.Sender.UnverifiedFullName ?? "" : string.Join(", ", LetterWithoutAttachments.Recipients?.Where(i => i.Ids.EvbelioNumber == LetterRollHelper.RecipientEvbelioId).Select(s => s.UnverifiedFullName ?? "") ?? new List<string>());
            // Names that are null become empty entries, so names Ann, null and Bo give "Ann, ,
            // Bo".
            string AllRecipients = string.Join(", ", LetterWithoutAttachments.Recipients?.Select(s => s.UnverifiedFullName ?? "") ?? new List<string>());

        EvbelioMsgItem EvbelioItem = new EvbelioMsgItem
            {
                Body = LetterWithoutAttachments.Body,
                TruncatedBody = (LetterWithoutAttachments.Body ?? "").GetStringWithoutNewLine(128),
                LetterId = LetterWithoutAttachments.LetterIdBase64,
                MsgId = LetterRollHelper.MsgId,
                Subject = LetterWithoutAttachments.Subject,
                Sender = SpecificRecipient,
                SenderFull = LetterWithoutAttachments.Sender,
                Recipients = AllRecipients,
                RecipientsFull = LetterWithoutAttachments.Recipients,
                Time = LetterWithoutAttachments.DateOfLetter,
                RollValidationPass = LetterRollHelper.IsValidatonSuccess ? ColorValidationPassSuccess : ColorValidationPassFailed,
                IsFlag = (LetterRollHelper.IsFlag ?? false) ? ColorFlagMessage : ColorNoFlagMessage,//using text/Color as we won't need to do any conversion between type and param when binding
                IsNew = (LetterRollHelper.IsNew ?? false) ? ColorNewMessage : ColorReadMessage,
                IsSingleMessage = LetterRollHelper.IsSingleMessage ? ColorLetterRollWithSingleMessage: ColorLetterRollWithMultipleMessages,
                LetterRollSize = LetterRollHelper.LetterRollSize,
                WithAttachments = (LetterWithoutAttachments.FilesBare?.Count ?? 0) > 0 ? ColorLetterRollWithAttachments : ColorLetterRollNoAttachments

            };


            return EvbelioItem;
        }

        /// <summary>
        /// Wraps the time-sorted list from GetLetterRollList so bound views get change
        /// notifications.
        /// </summary>
        public static async Task<ObservableCollection<EvbelioMsgItem>> GetLetterRollObservableCollection(List<LetterWithoutAttachments> LetterRollWithoutAttachments, DataPullerHelper LetterRollHelper, bool IsRecipeintMode)
        {
            return new ObservableCollection<EvbelioMsgItem>(await GetLetterRollList(LetterRollWithoutAttachments, LetterRollHelper, IsRecipeintMode));
        }


        #endregion
    }
}
