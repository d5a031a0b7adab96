using Evbelio.Mobile.Helpers;

namespace Evbelio.Mobile.Profile
{
	internal class ProfileCrypt
	{
        internal byte[] Nonce { get; set; }
        internal byte[] Salt { get; set; }

        /// <summary>
        /// Takes a password string, and uses the KDF that is specified.
        /// This method will run the KDF as specified and return the
        /// key as a byte array.
        /// </summary>
        /// <param name="Password">
        /// Password from which to extract the encryption key.
        /// </param>
        /// <returns>
        /// Key used in encryption.
        /// </returns>
        internal byte[] GetKeyFromPassword(string Password)
		{
			KeyGen.Iterations = KDFIterations;
			return KeyGen.GetKeyFromPassword(Password, Salt);
		}

		/// <summary>
		/// Standard, Authenticated Encryption with Associative Data (AEAD)
		/// </summary>
		/// <param name="TextToEncrypt">Plain text that is going to be encrypted.</param>
		/// <param name="EncryptionKey"> Profile Encryption Key used in AEAD encryption.</param>
		/// <returns>Encrypted byte array</returns>
		internal byte[] Encrypt(string TextToEncrypt, byte[] EncryptionKey)
		{
			return EncryptionHelper.Encrypt(TextToEncrypt, EncryptionKey, Nonce);
		}

		/// <summary>
		/// Standard, Authenticated Encryption with Associative Data (AEAD)
		/// </summary>
		/// <param name="TextToDecryptBase64">Encrypted text as Base64 string.</param>
		/// <param name="EncryptionKey">Encrypting Profile Encryption Key. </param>
		/// <returns>Decrypted byte array</returns>
		internal byte[] Decrypt(string TextToDecryptBase64, byte[] EncryptionKey)
		{
			return EncryptionHelper.Decrypt(TextToDecryptBase64, EncryptionKey, Nonce);
		}

		internal ProfileCrypt()
		{
			Nonce = EncryptionHelper.GetNonce();
			Salt = GetSalt();
		}

		internal ProfileCrypt(byte[] nonce, byte[] salt, int iterations)
		{
			Nonce = nonce;
			Salt = salt;
			KDFIterations = iterations;
		}

		internal static byte[] GetSalt()
		{
			return KeyGen.GetSalt();
		}

		#region Utility
		internal static string Base64StringFromByteArray(byte[] byteArray)
		{
			return System.Convert.ToBase64String(byteArray);
		}

		internal static byte[] ArrayFromBase64String(string Base64)
		{
			return System.Convert.FromBase64String(Base64);
		}
		#endregion Utility

		public int KDFIterations { get; set; } = KeyGen.Iterations;
	}
}
