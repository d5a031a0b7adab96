using System.Text;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace Evbelio
{
    /// <summary>
    /// Keys from passwords (PBKDF2 with HMAC-SHA-256), salts and nonces.
    /// </summary>
    public static class KeyGen
    {
        /// <summary>
        /// PBKDF2 iterations; each saved profile keeps the count it was made with.
        /// </summary>
        public static int Iterations { get; set; } = 10000;

        public static byte[] GetKeyFromPassword(string password, byte[] salt)
        {
            var generator = new Pkcs5S2ParametersGenerator(new Sha256Digest());
            generator.Init(Encoding.UTF8.GetBytes(password), salt, Iterations);
            return ((KeyParameter)generator.GenerateDerivedMacParameters(256)).GetKey();
        }

        public static byte[] GetSalt()
        {
            return Seed.Random(32);
        }

        public static byte[] GetNonce192()
        {
            return Seed.Random(24);
        }

        public static byte[] GetNonceAny(int size)
        {
            return Seed.Random(size);
        }
    }
}
