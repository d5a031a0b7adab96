// Stand-in for Chaos.NaCl, which no package registry serves here: only the members the project
// calls. SHA-512 comes from System.Security.Cryptography; XSalsa20Poly1305 is NaCl's secretbox
// (XSalsa20 stream, the first 32 bytes of its key stream as the Poly1305 key, the 16-byte tag
// before the ciphertext), built on BouncyCastle.Cryptography.
using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities;

namespace Chaos.NaCl
{
    public static class Sha512
    {
        public static byte[] Hash(byte[] data)
        {
            using (var sha = System.Security.Cryptography.SHA512.Create())
                return sha.ComputeHash(data);
        }
    }

    public static class XSalsa20Poly1305
    {
        public const int MacSizeInBytes = 16;

        public static byte[] Encrypt(byte[] message, byte[] key, byte[] nonce)
        {
            var stream = Stream(key, nonce, out byte[] macKey);
            var result = new byte[MacSizeInBytes + message.Length];
            stream.ProcessBytes(message, 0, message.Length, result, MacSizeInBytes);
            Mac(macKey, result, MacSizeInBytes, message.Length, result, 0);
            return result;
        }

        /// <summary>The plaintext, or null when the tag does not verify.</summary>
        public static byte[] TryDecrypt(byte[] ciphertext, byte[] key, byte[] nonce)
        {
            if (ciphertext == null || ciphertext.Length < MacSizeInBytes)
                return null;
            var stream = Stream(key, nonce, out byte[] macKey);
            var tag = new byte[MacSizeInBytes];
            Mac(macKey, ciphertext, MacSizeInBytes, ciphertext.Length - MacSizeInBytes, tag, 0);
            if (!Arrays.FixedTimeEquals(MacSizeInBytes, tag, 0, ciphertext, 0))
                return null;
            var message = new byte[ciphertext.Length - MacSizeInBytes];
            stream.ProcessBytes(ciphertext, MacSizeInBytes, message.Length, message, 0);
            return message;
        }

        static XSalsa20Engine Stream(byte[] key, byte[] nonce, out byte[] macKey)
        {
            if (key == null || key.Length != 32) throw new ArgumentException("key must be 32 bytes", nameof(key));
            if (nonce == null || nonce.Length != 24) throw new ArgumentException("nonce must be 24 bytes", nameof(nonce));
            var engine = new XSalsa20Engine();
            engine.Init(true, new ParametersWithIV(new KeyParameter(key), nonce));
            macKey = new byte[32];
            engine.ProcessBytes(new byte[32], 0, 32, macKey, 0);
            return engine;
        }

        static void Mac(byte[] macKey, byte[] data, int offset, int length, byte[] output, int outOffset)
        {
            var poly = new Poly1305();
            poly.Init(new KeyParameter(macKey));
            poly.BlockUpdate(data, offset, length);
            poly.DoFinal(output, outOffset);
        }
    }
}
