/*
 * Holds the settings currently in use; it stays null until something assigns it.
 */
using Xamarin.Forms;

namespace Evbelio.Mobile.EvbelioSettings
{
    public static class OpenSettings
    {
        public static SettingsDef MultiUseSettings { get; set; } = null;
    }
}
