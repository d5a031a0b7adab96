/*
 * Holds two strings, CryptSharedAccess and Nonce, with no behavior of its own.
 */
namespace Evbelio.Mobile.Profile
{
    public class SecureSharedAccess
    {
        public string CryptSharedAccess { get; set; }
        public string Nonce { get; set; }
    }
}
