using System.Text.RegularExpressions;

namespace Evbelio.Mobile.RegEx
{
    public class UserName
    {
        public static string usernamePattern = @"(?=^.{3,50}$)^([a-zA-Z0-9'-]+)\s?([a-zA-Z0-9'-]+)\s?([a-zA-Z0-9'-]+)$";

        public static bool IsUserNameValid(string username)
        {
            var myRegexCheckEvbelioPhoneNumber = new Regex(usernamePattern);
            var match1 = myRegexCheckEvbelioPhoneNumber.Match(username);

            return match1.Success;
        }
    }
}
