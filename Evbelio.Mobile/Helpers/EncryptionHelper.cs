/*
 * Thin wrappers over Chaos.NaCl XSalsa20Poly1305 authenticated encryption and KeyGen nonce
 * generation. Encrypt takes UTF-8 text; Decrypt takes base64 ciphertext and returns TryDecrypt's
 * result unchanged. The same key and nonce must be passed to both.
 */
using Chaos.NaCl;
using System;
using System.Text;

namespace Evbelio.Mobile.Helpers
{
    public static class EncryptionHelper
    {
        public static byte[] Encrypt(string TextToEncrypt, byte[] EncryptionKey, byte[] Nonce)
        {
            return XSalsa20Poly1305.Encrypt(System.Text.Encoding.UTF8.GetBytes(TextToEncrypt), EncryptionKey, Nonce);
        }
        public static byte[] Decrypt(string TextToDecryptBase64, byte[] EncryptionKey, byte[] Nonce)
        {
            return XSalsa20Poly1305.TryDecrypt(Convert.FromBase64String(TextToDecryptBase64), EncryptionKey, Nonce);
        }

        /// <summary>
        /// XSalsa20 uses a 24-byte (192-bit) nonce, matching GetNonce192.
        /// </summary>
        public static byte[] GetNonce()
        {
            return KeyGen.GetNonce192();
        }

        public static byte[] GetNonceAny(int size)
        {
            return KeyGen.GetNonceAny(size);
        }

        public static string GetNonceBase64()
        {
            return Convert.ToBase64String(KeyGen.GetNonce192());
        }
    }
}
