/*
 * Makes Ed25519 key pairs from a fresh random seed, signs byte messages and checks signatures with
 * BouncyCastle's RFC 8032 code. Sign returns base64 but Verify takes raw signature bytes, so a
 * signature from Sign must be decoded before it is checked.
 */
using System;
using Org.BouncyCastle.Math.EC.Rfc8032;
using Org.BouncyCastle.Security;

namespace Evbelio
{
    /// <summary>
    /// Ed25519 keys and signatures. Private keys are the 32-byte seed.
    /// </summary>
    public static class Signer
    {
        public static void GetKeys(out byte[] privateKey, out byte[] publicKey)
        {
            privateKey = new byte[Ed25519.SecretKeySize];
            publicKey = new byte[Ed25519.PublicKeySize];
            Ed25519.GeneratePrivateKey(new SecureRandom(), privateKey);
            // The public key is derived from the seed just generated, so the two outputs always
            // belong together.
            Ed25519.GeneratePublicKey(privateKey, 0, publicKey, 0);
        }

        /// <summary>
        /// The signature of message, as base64.
        /// </summary>
        public static string Sign(byte[] message, byte[] privateKey)
        {
            var signature = new byte[Ed25519.SignatureSize];
            Ed25519.Sign(privateKey, 0, message, 0, message.Length, signature, 0);
            return Convert.ToBase64String(signature);
        }

        public static bool Verify(byte[] message, byte[] publicKey, byte[] signature)
        {
            // A null message, or a null or wrong-sized key or signature, gives false instead of an
            // exception; a null key makes the ?. test yield null, which never equals the size.
            if (message == null || publicKey?.Length != Ed25519.PublicKeySize || signature?.Length != Ed25519.SignatureSize)
                return false;
            return Ed25519.Verify(signature, 0, publicKey, 0, message, 0, message.Length);
        }
    }
}
