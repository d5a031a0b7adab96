/*
 * Contract for showing a notification with a title, body and badge number.
 */
namespace Evbelio.Mobile
{
    public interface INotify
    {
        void DisplayNotification(string Title, string Body, int BadgeNumber);
    }
}
