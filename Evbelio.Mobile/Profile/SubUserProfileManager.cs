using System.Collections.Generic;
using System.Linq;
using Evbelio.Mobile;
using Xamarin.Forms;

namespace Evbelio.Mobile.Profile
{
	public class SubUserProfileManager
	{
		public static bool IsProfilesFileAvailable()
		{
			return DependencyService.Get<IFileIO>().IsFilePresent("EvbelioSubUserProfiles.dat");
		}

		public static void SaveProfile(List<LoadSubUserPrivateProfile> profiles)
		{
			SaveSecureStorageProfile(profiles);
		}

		public static List<LoadSubUserPrivateProfile> GetLoadSubProfiles()
		{
			string jsonProfiles =
					DependencyService.Get<IFileIO>().LoadText("EvbelioSubUserProfiles.dat");

			return Newtonsoft.Json.JsonConvert.DeserializeObject<List<LoadSubUserPrivateProfile>>(jsonProfiles);
		}

		public static void DeleteProfile(string PublicEncryptKey)
		{
			List<LoadSubUserPrivateProfile> loadedSubProfiles = GetLoadSubProfiles();
			LoadSubUserPrivateProfile profile = loadedSubProfiles.Where(n => n.SubUserCryptPkFromProfile == PublicEncryptKey).FirstOrDefault();
			loadedSubProfiles.Remove(profile);

			SaveSecureStorageProfile(loadedSubProfiles);
		}

		public static void DeleteAllProfiles()
        {
			SaveSecureStorageProfile(new List<LoadSubUserPrivateProfile>());
        }

		public static void AddProfile(LoadSubUserPrivateProfile profile)
		{
			List<LoadSubUserPrivateProfile> profiles = new List<LoadSubUserPrivateProfile> { profile };

			if (IsProfilesFileAvailable())
			{
				profiles = GetLoadSubProfiles();
				profiles.Add(profile);
			}

			SaveSecureStorageProfile(profiles);
		}

		public static string GetSharedPassword(string SubUserPassword, LoadSubUserPrivateProfile profile)
		{
			profile.ProfileFromJson(SubUserPassword);

			return profile.GetSharedAccess();
		}

		public static void ChangeLoggedInSubUserPassword(string NewSubUserPassword, string CurrentSubUserPassword)
		{
			List<LoadSubUserPrivateProfile> loadedSubProfiles = GetLoadSubProfiles();
			var currentProfile = loadedSubProfiles.FirstOrDefault(i => i.SubUserCryptPkFromProfile == OpenProfile.SubUserInfo.SubUserCryptPkFromProfile);
			ChangeSubUserPassword(CurrentSubUserPassword, NewSubUserPassword, currentProfile);
			SaveProfile(loadedSubProfiles);
		}

		#region Main user password change
		/// <summary>
		/// Sub Users MUST change their passwords whenever the main/master user changes their password
		/// because every sub user is protected by the main users password, and they're derived from the main users
		/// main encryption and signatures. 
		/// This is a failsafe and should not likely be used unless the main password is changed in some fashion.
		/// </summary>
		/// <param name="MainUserPassword">Main users password</param>
		/// <returns>Whether or not the sub user profiles were cleanly stored.</returns>
		public static bool ResetSubUsersAfterMainPasswordChange(string MainUserPassword)
		{
			bool subUsersHaveBeenReset = false;

			try
			{
				if (IsProfilesFileAvailable())
				{
					List<LoadSubUserPrivateProfile> loadedSubProfiles = GetLoadSubProfiles();
					ReGenerateSharedPassword(MainUserPassword, loadedSubProfiles);
					SaveSecureStorageProfile(loadedSubProfiles);
				}

				subUsersHaveBeenReset = true;
			}
			catch
			{
				subUsersHaveBeenReset = false;
			}

			return subUsersHaveBeenReset;
		}

		/// <summary>
		/// This is necessary when ever the main user changes their password (profile)
		/// since subordinate sub users accounts are dependent on the main users account.
		/// </summary>
		/// <param name="MainUserPassword">Main users account password.</param>
		public static void ReGenerateSharedPassword(string MainUserPassword, List<LoadSubUserPrivateProfile> Profiles)
		{
			foreach (var profile in Profiles)
			{
				profile.MainUserPK = OpenProfile.MultiUseProfile.Profile.Ids.PublicEncryptionKeyBase64;

				profile.GenerateSharedAccess(MainUserPassword);
			}
		}
		#endregion Main user password change


		/// <summary>
		/// This is a helper function that aids in re-Generating the shared password.
		/// This would normally be called when the main user changes their password.
		/// </summary>
		/// <param name="MainUserPassword">Main users account password.</param>
		/// <param name="Profile">Sub user profile.</param>
		public static void ReGenerateSharedPassword(string MainUserPassword, LoadSubUserPrivateProfile Profile)
		{
			Profile.GenerateSharedAccess(MainUserPassword);
		}

		/// <summary>
		/// Since the sub user profiles have to be intialized for first use, all sub users
		/// are initialize with a temporary password. The sub users must later change their initial
		/// password before use. This is to be called immediately after a new sub user has been
		/// created.
		/// </summary>
		/// <param name="CurrentSubUserPassword">Current sub user password.</param>
		/// <param name="NewSubUserPassword">New sub user password.</param>
		public static void ChangeSubUserPassword(string CurrentSubUserPassword, string NewSubUserPassword, LoadSubUserPrivateProfile Profile)
		{
			Profile.ProfileFromJson(CurrentSubUserPassword);
			Profile.SubUserProfile.NeedToResetPassword = false;
			Profile.GenerateCryptProfileJson(NewSubUserPassword);
		}

		/// <summary>
		/// In the event a subuser forgets their password, or needs to be reset (by a
		/// system administrator), this method can be called. This will reinitialize
		/// a new profile for the sub user.
		/// </summary>
		/// <param name="MainUserPassword">Current main user password.</param>
		/// <param name="TempSubUserPassword">Temporary sub user password.</param>
		public static void ResetSubUserPassword(string MainUserPassword, string TempSubUserPassword, LoadSubUserPrivateProfile Profile)
		{
			//Generate a new profile
			Profile.GenerateNewSubUserProfile(Profile.DisplayNameFromProfile, Profile.SubUserType);

			//Encrypt the new profile with the new password
			Profile.GenerateCryptProfileJson(TempSubUserPassword);

			//Generate the shared password for main user retrieval
			Profile.GenerateSharedAccess(MainUserPassword);
		}

		private static void SaveSecureStorageProfile(List<LoadSubUserPrivateProfile> Profiles)
		{
			DependencyService.Get<IFileIO>().SaveText("EvbelioSubUserProfiles.dat", Newtonsoft.Json.JsonConvert.SerializeObject(Profiles));
		}
	}
}
