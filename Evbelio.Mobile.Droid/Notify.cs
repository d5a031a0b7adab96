/*
 * Shows a single high-priority new-message notification that reopens the main activity when
 * tapped. On Android 8.0 and later it first makes sure the new-message notification channel exists
 * and posts on it. On older versions no channel is created and the notification carries no channel
 * id.
 */
using Android.Content;
using Android.OS;
using Android.App;
using Android.Support.V4.App;

[assembly: Xamarin.Forms.Dependency(typeof(Evbelio.Mobile.Droid.Notify))]
namespace Evbelio.Mobile.Droid
{
    class Notify : INotify
    {
        const string ChannelNewMessageId = "com.Evbelio.Mobile.Android.NewMessage";

        public void DisplayNotification(string Title, string Body, int BadgeNumber)
        {
            // SingleTop reuses the activity when it is already on top instead of stacking a new
            // copy.
            Intent emptyIntent = new Intent(MainActivity.Instance, typeof(MainActivity)).SetFlags(ActivityFlags.SingleTop);
            // OneShot lets the pending intent fire only once.
            PendingIntent contentIntent = PendingIntent.GetActivity(MainActivity.Instance, 0, emptyIntent, PendingIntentFlags.OneShot);

            NotificationManager notificationManager = MainActivity.Instance.GetSystemService(Context.NotificationService) as NotificationManager;

            NotificationChannel ncNewMessage = CreateNotificationChannel();
            // The null check comes first, so channel APIs are never called before Android 8.0.
            // Recreating a channel with an existing id only updates its name and description.
            if (ncNewMessage != null && !notificationManager.NotificationChannels.Contains(ncNewMessage))
            {
                notificationManager.CreateNotificationChannel(ncNewMessage);
            }

            // On devices before 8.0 the priority set here decides prominence; on newer devices the
            // channel's importance decides.
            var notification = new NotificationCompat.Builder(MainActivity.Instance)
                    .SetContentIntent(contentIntent)
                    .SetContentTitle(Title)
                    .SetContentText(Body)
                    .SetSmallIcon(Resource.Drawable.icon)
                    .SetPriority(NotificationCompat.PriorityHigh)
                    .SetChannelId(ncNewMessage?.Id)
                    .SetNumber(BadgeNumber) // sets number of messages in the notification countainer
                    .Build();

            // Set the notification with an id for possible updates. Using zero will always update the notification even if it was dismissed
            notificationManager.Notify(0, notification);
        }

        private NotificationChannel CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8.0 (API 26).
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                string channelName = MainActivity.Instance.GetString(Resource.String.ChannelNewMessageName);
                NotificationImportance importance = NotificationImportance.High;

                NotificationChannel newMessageChannel = new NotificationChannel(ChannelNewMessageId, channelName, importance);
                newMessageChannel.EnableVibration(true);
                // Public visibility shows the full notification content on the lock screen.
                newMessageChannel.LockscreenVisibility = NotificationVisibility.Public;

                return newMessageChannel;
            }

            return null;
        }
    }
}
