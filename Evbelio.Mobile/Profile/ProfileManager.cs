/*
 * Loads and saves the main encrypted profile as JSON in the file EvbelioProfile.dat through the
 * platform IFileIO service. Saving overwrites the file with a freshly packaged copy, and loading
 * decrypts it with the given password.
 */
using Evbelio.Mobile;
using Xamarin.Forms;

namespace Evbelio.Mobile.Profile
{
	public class ProfileManager : PrivateProfilePackager
	{
		public static PrivateProfile GetProfile(string password)
		{
			SecureStorageProfile secureStorage = GetSecureStorageProfile();

			return GetPrivateData<PrivateProfile>(password, secureStorage);
		}

		public static void SaveProfile(string password, PrivateProfile profile)
		{
			SecureStorageProfile secureStorage = PackagePrivateData(password, profile);
			SaveSecureStorageProfile(secureStorage);
		}

		/// <summary>
		/// Check this before GetProfile, which reads the file without testing that it exists.
		/// </summary>
		public static bool IsProfileAvailable()
		{
			return DependencyService.Get<IFileIO>().IsFilePresent("EvbelioProfile.dat");
		}

		static SecureStorageProfile GetSecureStorageProfile()
		{
			string jsonProfile =
					DependencyService.Get<IFileIO>().LoadText("EvbelioProfile.dat");

			return Newtonsoft.Json.JsonConvert.DeserializeObject<SecureStorageProfile>(jsonProfile);
		}

		static void SaveSecureStorageProfile(SecureStorageProfile Profile)
		{
			DependencyService.Get<IFileIO>().SaveText("EvbelioProfile.dat", Profile.GetJson());
		}
	}
}
