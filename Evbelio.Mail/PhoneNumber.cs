using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Evbelio.Mail
{
    public static class PhoneNumber
    {
        private const string PhonePattern = "^([0-9]){11,13}$";

        /// <summary>
        /// Removes all non number characters from a string.  Needed in case a user typed in a formatted number.
        /// </summary>
        public static string GetOnlyNumbers(string DirtyPhoneNyumber)
        {
            var matches = Regex.Matches(DirtyPhoneNyumber, "([0-9])+").OfType<Match>().Select(s => s.Value);
            return string.Concat(matches);

        }

        /// <summary>
        /// Simple Check.  Does the unchecked string consist of 11 to 13 digits only.
        /// </summary>
        public static bool IsPhoneNumberValid(string Phone)
        {
            //Presume Sanitized String
            return Regex.Match(Phone, PhonePattern).Success;
        }
    }
}
