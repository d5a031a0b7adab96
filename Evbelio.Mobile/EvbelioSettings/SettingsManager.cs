/*
 * Loads and saves SettingsDef as JSON text in one file through the platform IFileIO service.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Evbelio.Mobile.EvbelioSettings
{
    public static class SettingsManager
    {
        public static SettingsDef GetSettings()
        {
            if (DependencyService.Get<IFileIO>().IsFilePresent(SettingsConstants.SettingFileName))
            {
                string json = DependencyService.Get<IFileIO>().LoadText(SettingsConstants.SettingFileName);
                return JsonConvert.DeserializeObject<SettingsDef>(json);
            }
            // Returns null when no settings file exists yet, so callers must handle a first run.
            return null;
            
        }

        public static void SaveSettings(SettingsDef settings)
        {
            DependencyService.Get<IFileIO>().SaveText(SettingsConstants.SettingFileName, settings.GetJson());
            // Saving also makes these settings the shared current ones in OpenSettings, while
            // loading does not.
            OpenSettings.MultiUseSettings = settings;
        }


    }
}
