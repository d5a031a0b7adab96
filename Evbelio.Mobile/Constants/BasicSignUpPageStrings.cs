/*
 * Holds the error text shown when creating a new profile fails while talking to the server.
 */
namespace Evbelio.Mobile.Constants
{
    internal class BasicSignUpPageStrings
    {
        public const string CannotCreateNewProfile = "Error communicating with the server. Unable to create Profile";
    }
}
