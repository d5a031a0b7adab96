using System;
using System.Numerics;
using System.Security.Cryptography;
using Org.BouncyCastle.Math.EC.Rfc7748;

namespace Evbelio
{
    /// <summary>
    /// Key agreement on the Ed25519 pairs that Signer.GetKeys makes: both keys are taken to their
    /// X25519 form, and the X25519 result is hashed (SHA-256) to a 32-byte key.
    /// </summary>
    public static class SharedSecret
    {
        static readonly BigInteger P = BigInteger.Pow(2, 255) - 19;

        public static byte[] GetSecret(byte[] myPrivateKey, byte[] theirPublicKey)
        {
            byte[] scalar = new byte[X25519.ScalarSize];
            using (var sha = SHA512.Create())
                Array.Copy(sha.ComputeHash(myPrivateKey), scalar, X25519.ScalarSize);

            var agreement = new byte[X25519.PointSize];
            if (!X25519.CalculateAgreement(scalar, 0, MontgomeryU(theirPublicKey), 0, agreement, 0))
                throw new CryptographicException("Key agreement failed");

            using (var sha = SHA256.Create())
                return sha.ComputeHash(agreement);
        }

        /// <summary>
        /// The Montgomery u of an Ed25519 public key: u = (1 + y) / (1 - y) mod p.
        /// </summary>
        static byte[] MontgomeryU(byte[] edPublicKey)
        {
            if (edPublicKey?.Length != 32)
                throw new CryptographicException("Public key must be 32 bytes");

            var yBytes = new byte[33];
            Array.Copy(edPublicKey, yBytes, 32);
            yBytes[31] &= 0x7F;
            var y = new BigInteger(yBytes);

            var u = (1 + y) * BigInteger.ModPow(((1 - y) % P + P) % P, P - 2, P) % P;

            var result = new byte[32];
            var uBytes = u.ToByteArray();
            Array.Copy(uBytes, result, Math.Min(32, uBytes.Length));
            return result;
        }
    }
}
