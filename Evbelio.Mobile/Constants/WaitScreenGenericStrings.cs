/*
 * Holds generic wait and loading texts shown on busy screens.
 */
namespace Evbelio.Mobile.Constants
{
    public class WaitScreenGenericStrings
    {
        public const string WaitText = "Please wait...";
        public const string WaitLoadingText = "Loading...";
    }
}
