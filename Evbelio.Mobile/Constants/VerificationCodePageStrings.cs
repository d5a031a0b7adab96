/*
 * Internal-only text asking for re-entry when a verification code is not 8 digits.
 */
namespace Evbelio.Mobile.Constants
{
    internal static class VerificationCodePageStrings
    {
        public const string ValidVerificationText = "Verification code is 8 digits long. Please re-enter";
    }
}
