using Evbelio.Mobile.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(PushNotify))]
namespace Evbelio.Mobile.Droid
{
    /// <summary>
    /// The device's push notification id, which MainActivity takes from Firebase.
    /// </summary>
    public class PushNotify : IPushNotify
    {
        public string PushNotificationId => MainActivity.PushNotificationId;
    }
}
