using System.Security.Cryptography;

namespace Evbelio
{
    public static class Seed
    {
        /// <summary>
        /// 192 random bits: letter ids (also the encryption nonce) and Evbelio numbers.
        /// </summary>
        public static byte[] RndSeed192()
        {
            return Random(24);
        }

        internal static byte[] Random(int size)
        {
            var bytes = new byte[size];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return bytes;
        }
    }
}
