using System.Text.RegularExpressions;

namespace Evbelio.Mobile.RegEx
{
    public class Password
    {
        public static string passwordPattern = @"(?=^.{8,32}$)(?=.*\d)(?=.*[!@#$%^&*]+)(?![\n])(?=.*[A-Z])(?=.*[a-z]).*$";

        internal static string passwordRepeatsPattern = @"(.)\1{1,32}";

        public static bool IsPasswordValid(string password)
        {
            var myRegexCheckEvbelioPhoneNumber = new Regex(passwordPattern);
            var match1 = myRegexCheckEvbelioPhoneNumber.Match(password);

            return match1.Success;
        }

        internal static bool AreThereRepeats(string password)
        {
            var myRegexCheckEvbelioPhoneNumber = new Regex(passwordRepeatsPattern);
            var match1 = myRegexCheckEvbelioPhoneNumber.Match(password);

            return match1.Success;
        }
    }
}
