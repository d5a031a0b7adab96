/*
 * Checks whether a string is made only of the ASCII digits 0 to 9.
 */
using System.Text.RegularExpressions;

namespace Evbelio.Mobile.RegEx
{
    class OnlyNumbers
    {
        /// <summary>
        /// At least one digit is needed, so an empty string fails; $ also accepts one trailing
        /// newline.
        /// </summary>
        private const string NumbersOnlyPattern = @"^([0-9])+$";

        public static bool AreOnlyNumbers(string Numbers)
        {
            var myRegexCheckOnlyNumbers = new Regex(NumbersOnlyPattern);
            var match = myRegexCheckOnlyNumbers.Match(Numbers);

            return match.Success;
        }
    }
}
