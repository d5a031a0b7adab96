using Chaos.NaCl;
using Newtonsoft.Json;
using System;
using System.Text;

namespace Evbelio.Mail
{
    public static class ProfileExtender
    {
        /// <summary>
        /// Given an instantiated BIP, generate a SHA-512 Hash of its json represented as a base64.  Sha512 here produces 512 bits, which is represented as 64 bytes.
        /// </summary>
        public static string ProfileHash(this BasicIndividualProfile ProfileInstance)
        {
            string JsonProfile = JsonConvert.SerializeObject(ProfileInstance);

            return Convert.ToBase64String(Sha512.Hash(Encoding.UTF8.GetBytes(JsonProfile)));
        }

        /// <summary>
        /// Given an instantiated BIP, generate the pristine json representation as a string.
        /// </summary> 
        public static string ProfileJson(this BasicIndividualProfile ProfileInstance)
        {
            return JsonConvert.SerializeObject(ProfileInstance);
        }
    }
}
