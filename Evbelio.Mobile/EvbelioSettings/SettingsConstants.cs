/*
 * Names the file that settings are saved to and loaded from.
 */
namespace Evbelio.Mobile.EvbelioSettings
{
    class SettingsConstants
    {
        static internal string SettingFileName { get; } = "EvbelioSettings.dat";
    }
}
