/*
 * A PrivateProfile with NeedToResetPassword, which ChangeSubUserPassword sets to false.
 */
namespace Evbelio.Mobile.Profile
{
	public class SubUserPrivateProfile : PrivateProfile
	{
		public bool NeedToResetPassword { get; set; }
	}
}
