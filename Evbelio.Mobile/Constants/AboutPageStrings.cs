/*
 * Holds the display label text used for the open-source licenses entry on the About page.
 */
namespace Evbelio.Mobile.Constants
{
    internal class AboutPageStrings
    {
        public const string OpenSourceLicenses = "Acknowledgements";
    }
}
