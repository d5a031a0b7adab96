/*
 * Public identity plus the Base64 private signing and encryption keys; GetJson serializes all of
 * it, private keys included.
 */
using Newtonsoft.Json;
using Evbelio.Mail;

namespace Evbelio.Mobile.Profile
{
	public class PrivateProfile : IGetJson
	{
		public BasicIndividualProfile Profile { get; set; }
		public string PrivateSigningKeyBase64 { get; set; }
		public string PrivateEncryptKeyBase64 { get; set; }

		public string GetJson()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
