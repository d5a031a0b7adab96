/*
 * Regex checks for password strength and for repeated characters, each building a new Regex on
 * every call.
 */
using System.Text.RegularExpressions;

namespace Evbelio.Mobile.RegEx
{
    public class Password
    {
        /// <summary>
        /// The lookaheads need 8 to 32 characters, a digit, one of !@#$%^&amp;*, an uppercase and a
        /// lowercase letter; for example "Abcdefg1!" passes.
        /// </summary>
        public static string passwordPattern = @"(?=^.{8,32}$)(?=.*\d)(?=.*[!@#$%^&*]+)(?![\n])(?=.*[A-Z])(?=.*[a-z]).*$";

        /// <summary>
        /// Matches any character followed directly by at least one copy of itself, such as "aa" in
        /// "baab".
        /// </summary>
        internal static string passwordRepeatsPattern = @"(.)\1{1,32}";

        public static bool IsPasswordValid(string password)
        {
            var myRegexCheckPassword = new Regex(passwordPattern);
            var match = myRegexCheckPassword.Match(password);

            return match.Success;
        }

        internal static bool AreThereRepeats(string password)
        {
            var myRegexCheckPasswordRepeats = new Regex(passwordRepeatsPattern);
            var match = myRegexCheckPasswordRepeats.Match(password);

            return match.Success;
        }
    }
}
