/*
 * Process-wide slots for the open profile and sub-user login state; MessageSender reads the
 * MultiUseProfile keys.
 */
namespace Evbelio.Mobile.Profile
{
	public static class OpenProfile
	{
		public static PrivateProfile MultiUseProfile { get; set; }

		public static bool IsSubUserDelegateLogin { get; set; }

		public static LoadSubUserPrivateProfile SubUserInfo { get; set; }
	}
}
