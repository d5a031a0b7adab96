/*
 * A confirmation code paired with its UTC creation time, plus a try counter; the whole object
 * serializes to JSON, counter included.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Evbelio.Mail
{
    public class ProfileConfirmationCode
    {
        public KeyValuePair<string, DateTime?> ConfirmationCode { get; set; }

        public int NumberOfTries { get; set; }

        /// <summary>
        /// Returns the pair without storing it; assign the result to ConfirmationCode to keep it.
        /// </summary>
        public KeyValuePair<string, DateTime?> GenerateConfirmationCode()
        {
            return new KeyValuePair<string, DateTime?>(Evbelio.RandomBase10.ConfirmationCode(8), DateTime.UtcNow);
        }

        /// <summary>
        /// Rebuilds a pair from a known code and time, again without storing it.
        /// </summary>
        public KeyValuePair<string, DateTime?> GenerateConfirmationCode(string Code, DateTime dateTime)
        {
            return new KeyValuePair<string, DateTime?>(Code, dateTime);
        }

        public string ConfirmationCodeJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
