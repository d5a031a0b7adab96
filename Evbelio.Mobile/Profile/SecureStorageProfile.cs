/*
 * On-disk form of an encrypted profile: Base64 ciphertext plus the salt, nonce and iteration count
 * needed to derive the key again.
 */
using Newtonsoft.Json;
using Evbelio.Mail.Certificates;

namespace Evbelio.Mobile.Profile
{
	public class SecureStorageProfile
	{
		public string EncryptedProfileJsonBase64 { get; set; }

		public string SaltBase64 { get; set; }

		public string NonceBase64 { get; set; }

		public int Iterations { get; set; }

		public EncryptingCertificateVersion CertVersion { get; set; }

		public string GetJson()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
