/*
 * Flattens multi-line text into one line and cuts it to at most MaxChars characters.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Evbelio.Mobile.RegEx
{
    public static class NoNewLine
    {
        public static string GetStringWithoutNewLine(this string source, int MaxChars)
        {
            // Each run of characters other than CR and LF gets a leading space, and Trim then
            // drops the outer spaces, so "a\r\nb" becomes "a b".
            var result = string.Concat(Regex.Matches(source, @"[^\n\r]+").OfType<Match>().Select(s => " " +s.Value)).Trim();
            return result.Substring(0, result.Length > MaxChars ? MaxChars : result.Length);
        }
    }
}
