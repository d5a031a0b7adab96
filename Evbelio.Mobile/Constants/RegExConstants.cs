/*
 * Messages shown when a user name, phone number or password fails validation, each stating the
 * accepted format; no patterns are defined here.
 */
namespace Evbelio.Mobile.Constants
{
    public static class RegExConstants
    {
        public const string UserNameInvalidDefault = "Must be 3 to 50 characters; no special characters";
        public const string PhoneNumberInvalidDefault = "Must be a valid phone number: 11-13 digits";
        public const string PasswordInvalidDefault = "Must be 8-32 chars long; must have a number, upper/lower and special char";
    }
}
