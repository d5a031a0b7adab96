/*
 * Turns UTF-8 text into base64 XSalsa20Poly1305 ciphertext and back. Decrypt needs the same key
 * and nonce that Encrypt used. A null from TryDecrypt, meaning the authentication check failed, is
 * raised as a CryptographicException so callers never get a null string.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Chaos.NaCl;

namespace Evbelio
{
    /// <summary>
    /// Text encrypted with XSalsa20Poly1305, as base64.
    /// </summary>
    public static class Crypt
    {
        public static string Encrypt(string text, byte[] key, byte[] nonce)
        {
            return Convert.ToBase64String(XSalsa20Poly1305.Encrypt(Encoding.UTF8.GetBytes(text), key, nonce));
        }

        public static string Decrypt(string base64, byte[] key, byte[] nonce)
        {
            var plain = XSalsa20Poly1305.TryDecrypt(Convert.FromBase64String(base64), key, nonce);
            if (plain == null)
                throw new CryptographicException("Decryption failed: the text was altered or the key is wrong");
            return Encoding.UTF8.GetString(plain);
        }
    }
}
