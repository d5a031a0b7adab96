/*
 * Holds the message text shown after an admin password change: one for success, and one for when
 * the new password could not be passed on to subusers.
 */
namespace Evbelio.Mobile.Constants
{
    internal class ChangeAdminPasswordPageStrings
    {
        public const string UnableToResetSubusersPasswords = "Unable to share new password with subusers. Change subuser password(s) manually";
        public const string SuccessPasswordChanged = "Your password has been changed";
    }
}
