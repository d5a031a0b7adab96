/*
 * User-facing prompt asking the user to select a user before proceeding.
 */
namespace Evbelio.Mobile.Constants
{
    public static class LoginPageStrings
    {
        public const string SelectUserToProceed = "Please select a user to proceed";
    }
}
