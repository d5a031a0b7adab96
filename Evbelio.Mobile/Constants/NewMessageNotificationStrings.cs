/*
 * Holds the title text and body text used for the notification that new messages have arrived.
 */
namespace Evbelio.Mobile.Constants
{
    public class NewMessageNotificationStrings
    {
        public const string NotificationTitle = "Evbelio Messages";
        public const string NotificatioMessage = "New Messages Are Available";
    }
}
