/*
 * User-facing authentication failure texts: the biometric password could not be read, the
 * credentials were rejected, and password validation or saving failed, these last two asking the
 * user to re-enter the password.
 */
namespace Evbelio.Mobile.Constants
{
    public static class UserTextValidationConstants
    {
        public const string PasswordBioInvalidDefault = "Unable to get biometric password";
        public const string UnableToLoginInvalidCredentials = "Unable to login with provided credentials";

        public const string UnableToValidatePassword = "Unable to authenticate. Re-enter your password";
        public const string UnableToSavePassword = "Unable to verify authentication. Re-enter your password";
    }
}
