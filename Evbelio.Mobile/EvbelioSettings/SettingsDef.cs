/*
 * Local settings held as nullable values, so null means never set; GetJson serialises all three
 * properties with Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Evbelio.Mobile.EvbelioSettings
{
    public class SettingsDef
    {
        public bool? BioMetricsEnabled { get; set; } = null;

        public string GetJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public bool? IsSubUserMode { get; set; } = null;

        public string PushNotificationId { get; set; } = null;

    }
}
