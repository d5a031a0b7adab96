/*
 * Carries a password string and an IV string, converting them to and from JSON with
 * Newtonsoft.Json; FromJson returns a new instance.
 */
using Newtonsoft.Json;

namespace Evbelio.Mobile.Helpers
{
    public class AndroidSharedPrefStorageHelper
    {
        public string cryptPassword { get; set; }
        public string cryptIV { get; set; }

        public string Json()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static AndroidSharedPrefStorageHelper FromJson(string json)
        {
            return JsonConvert.DeserializeObject<AndroidSharedPrefStorageHelper>(json);
        }
    }
}
