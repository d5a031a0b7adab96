using System.Text.RegularExpressions;

namespace Evbelio.Mobile.RegEx
{
    public class TextWithSpecialChars
    {

        private static string TextPattern = @"(?=^.{{{0},{1}}}$)^([a-zA-Z0-9()!*'\-_\s]+)$";

        private int smallest { get; set; }
        private int largest { get; set; }

        public TextWithSpecialChars(int smallestLength, int largestLength)
        {
            smallest = smallestLength;
            largest = largestLength;
        }

        public bool isPasswordValid(string password)
        {
            var myRegexCheckTextWithSpecialChars = new Regex(string.Format(TextPattern,smallest,largest));
            var match1 = myRegexCheckTextWithSpecialChars.Match(password);

            return match1.Success;
        }
    }
}
