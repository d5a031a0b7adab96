/*
 * Holds the error text shown on Android when the key store used for biometric login cannot be
 * accessed.
 */
namespace Evbelio.Mobile.Constants
{
    public class DroidBioMetericsStrings
    {
        public const string CannotAccessKeyStore = "Error accessing key store.Please login manually";
    }
}
