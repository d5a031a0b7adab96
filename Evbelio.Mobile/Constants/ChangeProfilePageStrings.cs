/*
 * Holds the menu label text used on the page for changing a profile.
 */
namespace Evbelio.Mobile.Constants
{
    internal class ChangeProfilePageStrings
    {
        public const string ModifyMenuText = "Modify";
    }
}
