/*
 * Parses envelope JSON and returns each InternalLetter under EnclosedLetterRoll.EnclosedLetter,
 * converted to LetterWithoutAttachments, in roll order.
 */
using System.Collections.Generic;
using System.Linq;
using Evbelio.Mail.Message;

namespace Evbelio.Mobile.Messages
{
    internal class LetterDisplayOptimizer
    {
        public static List<LetterWithoutAttachments> GetLetterWithoutAttachments(string Json)
        {
            return Newtonsoft.Json.Linq.JObject.Parse(Json)["EnclosedLetterRoll"]["EnclosedLetter"].Children()["InternalLetter"].
                Select(c => c.ToObject<LetterWithoutAttachments>()).ToList();
        }
    }
}
