using System.Text.RegularExpressions;

namespace Evbelio.Mobile.RegEx
{
    class OnlyNumbers
    {
        private const string NumbersOnlyPattern = @"^([0-9])+$";

        public static bool AreOnlyNumbers(string Numbers)
        {
            var myRegexCheckEvbelioPhoneNumber = new Regex(NumbersOnlyPattern);
            var match1 = myRegexCheckEvbelioPhoneNumber.Match(Numbers);

            return match1.Success;
        }
    }
}
