/*
 * User-facing text shown when the server cannot be reached.
 */
namespace Evbelio.Mobile.Constants
{
    public static class ComErrorsConstants
    {
        public const string UserTextCouldNotCommunicateWithServer = "Unable to communicate with server at this time";
    }
}
