/*
 * Contract exposing a read-only push notification identifier string.
 */
namespace Evbelio.Mobile
{
    public interface IPushNotify
    {
        string PushNotificationId { get; }
    }
}
