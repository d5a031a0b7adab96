using System.Text;

namespace Evbelio
{
    public static class RandomBase10
    {
        /// <summary>
        /// A code of that many random decimal digits, as sent by SMS.
        /// </summary>
        public static string ConfirmationCode(int digits)
        {
            var code = new StringBuilder(digits);
            while (code.Length < digits)
            {
                foreach (byte b in Seed.Random(digits))
                {
                    // 250 is the largest multiple of 10 under 256: no digit is favoured
                    if (b < 250 && code.Length < digits)
                        code.Append((char)('0' + b % 10));
                }
            }
            return code.ToString();
        }
    }
}
