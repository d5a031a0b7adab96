/*
 * User-facing error text for a failed unlock with the entered password.
 */
namespace Evbelio.Mobile.Constants
{
    public static class LockOutPageStrings
    {
        public const string PasswordErrorUnableToLogin = "Unable to unlock with specified password";
    }
}
