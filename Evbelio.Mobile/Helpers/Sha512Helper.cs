/*
 * Returns the SHA-512 hash of the bytes as Base64; the 64-byte digest always encodes to 88
 * characters.
 */
using System.Security.Cryptography;
using System;
using Chaos.NaCl;

namespace Evbelio.Mobile.Helpers
{
    public class Sha512Helper
    {
        public static string GetBase64Sha512Hash(byte[] source) 
        {
            return Convert.ToBase64String(Chaos.NaCl.Sha512.Hash(source));
        }
    }
}
