/*
 * Holds the error message text shown when saving a password to, or reading one from, the keystore
 * fails.
 */
namespace Evbelio.Mobile.Constants
{
    public class AppleKeyChainStrings
    {
        public const string PrefixUnableToSetPassword = "Unable to set password:";
        public const string UnableToGetPassword = "Unable to get password from keystore";
    }
}
