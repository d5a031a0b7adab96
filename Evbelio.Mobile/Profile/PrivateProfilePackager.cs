/*
 * Encrypts a PrivateProfile into a SecureStorageProfile with a key derived from a password, and
 * reverses the process. The nonce, salt and KDF iteration count are stored beside the ciphertext
 * so that decryption can derive the same key.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;
using Evbelio.Mail.Certificates;
using Evbelio.Mobile.Helpers;

namespace Evbelio.Mobile.Profile
{
	public class PrivateProfilePackager
	{
		internal static T GetPrivateData<T>(string password, SecureStorageProfile secureStorage)
		{
			ProfileCrypt profileCrypt = new ProfileCrypt(
				ProfileCrypt.ArrayFromBase64String(secureStorage.NonceBase64),
				ProfileCrypt.ArrayFromBase64String(secureStorage.SaltBase64),
				secureStorage.Iterations);

			// GetKeyFromPassword writes the stored iteration count into the static
			// KeyGen.Iterations, the value PackagePrivateData later reads for new packages.
			byte[] encryptionKey = profileCrypt.GetKeyFromPassword(password);
			byte[] jsonData = profileCrypt.Decrypt(secureStorage.EncryptedProfileJsonBase64, encryptionKey);
			return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(jsonData));
		}

		internal static SecureStorageProfile PackagePrivateData(string password, PrivateProfile data)
		{
			// A new nonce and salt are made on every save, so saving the same profile twice gives
			// different ciphertext.
			ProfileCrypt profileCrypt = new ProfileCrypt(
				EncryptionHelper.GetNonce(),
				ProfileCrypt.GetSalt(),
				KeyGen.Iterations);

			byte[] encryptionKey = profileCrypt.GetKeyFromPassword(password);
			string encrypedJsonBase64 = ProfileCrypt.Base64StringFromByteArray(
				profileCrypt.Encrypt(data.GetJson(), encryptionKey));

			return new SecureStorageProfile
			{
				EncryptedProfileJsonBase64 = encrypedJsonBase64,
				NonceBase64 = ProfileCrypt.Base64StringFromByteArray(profileCrypt.Nonce),
				SaltBase64 = ProfileCrypt.Base64StringFromByteArray(profileCrypt.Salt),
				Iterations = profileCrypt.KDFIterations,
				CertVersion = new EncryptingCertificateVersion()
			};
		}
	}
}
