/*
 * Validates text against a length range fixed per instance and a set of allowed characters.
 */
using System.Text.RegularExpressions;

namespace Evbelio.Mobile.RegEx
{
    public class TextWithSpecialChars
    {

        /// <summary>
        /// Doubled braces survive string.Format as literal quantifier braces, so 2 and 40 give the
        /// lookahead (?=^.{2,40}$). The allowed characters are ASCII letters, digits, ( ) ! * ' - _
        /// and whitespace.
        /// </summary>
        private static string TextPattern = @"(?=^.{{{0},{1}}}$)^([a-zA-Z0-9()!*'\-_\s]+)$";

        private int smallest { get; set; }
        private int largest { get; set; }

        public TextWithSpecialChars(int smallestLength, int largestLength)
        {
            smallest = smallestLength;
            largest = largestLength;
        }

        public bool IsTextValid(string text)
        {
            var myRegexCheckTextWithSpecialChars = new Regex(string.Format(TextPattern,smallest,largest));
            var match = myRegexCheckTextWithSpecialChars.Match(text);

            return match.Success;
        }
    }
}
