/*
 * Keeps only the ASCII digits of a string in their order; for example "a1-2b3" becomes "123". A
 * null input makes Regex.Matches throw.
 */
using System.Text.RegularExpressions;
using System.Linq;

namespace Evbelio.Mobile.Helpers
{
    public static class ProfileValidator
    {
        public static string GetOnlyNumbersFromString(string Numbers)
        {
            return string.Concat(Regex.Matches(Numbers, @"([0-9])+").OfType<Match>().Select(s => s.Value));
        }
    }
}
