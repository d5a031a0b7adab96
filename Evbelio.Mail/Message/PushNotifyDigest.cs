/*
 * Notification id, its hash, a signature over that hash, and NotificationIdPk.
 */
namespace Evbelio.Mail.Message
{
    public class PushNotifyDigest
    {
        public string NotificationId { get; set; }
        public string NotificationIdHash { get; set; }
        public string NotificationIdHashSignature { get; set; }
        public string NotificationIdPk { get; set; }
    }
}
