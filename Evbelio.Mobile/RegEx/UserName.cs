/*
 * Checks that a username has 3 to 50 characters and an allowed shape.
 */
using System.Text.RegularExpressions;

namespace Evbelio.Mobile.RegEx
{
    public class UserName
    {
        /// <summary>
        /// Allows letters, digits, apostrophes and hyphens in three runs with at most two single
        /// whitespace separators, so "ab-c d'e" passes and a four-word name fails.
        /// </summary>
        public static string usernamePattern = @"(?=^.{3,50}$)^([a-zA-Z0-9'-]+)\s?([a-zA-Z0-9'-]+)\s?([a-zA-Z0-9'-]+)$";

        public static bool IsUserNameValid(string username)
        {
            var myRegexCheckUserName = new Regex(usernamePattern);
            var match = myRegexCheckUserName.Match(username);

            return match.Success;
        }
    }
}
