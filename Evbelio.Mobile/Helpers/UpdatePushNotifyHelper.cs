/*
 * Sends a push notification digest to the server only when MobileNotifyManager reports that an
 * update is due. On success the new notification id is saved to settings. The method returns the
 * server's result string on success, its error message on failure, and an empty string when no
 * update was sent.
 */
#nullable enable
using System.Threading;
using System.Threading.Tasks;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;
using Evbelio.Mobile.MobileNotifications;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.EvbelioSettings;

namespace Evbelio.Mobile.Helpers
{
    internal class UpdatePushNotifyHelper
    {
        public async Task<string> UpdatePushNotification(CancellationToken cancellation = default)
        {
            PushNotifyDigest? UpdateDigest = null;
            // A digest is created only when an update is due for the current settings.
            if (MobileNotifyManager.IsTimeToUpdateServerWithNewId(OpenSettings.MultiUseSettings))
            {
                UpdateDigest = new MobileNotifyManager().CreateNotificationDigest();
            }

            // Also true when CreateNotificationDigest itself returns null.
            if (UpdateDigest == null) //we will update server only if new id is avaialble (or token)
            {
                return string.Empty;
            }

            // The request uses the open profile's private signing key and private encryption key.
            TransportResult updateDigestResults = await App.MainClientComMgr.UpdatePushNotify(UpdateDigest, OpenProfile.MultiUseProfile.PrivateSigningKeyBase64, OpenProfile.MultiUseProfile.PrivateEncryptKeyBase64, cancellation);
            // A null Success counts as a failure, so the id is not saved.
            if (updateDigestResults.Success ?? false)
            {
                SavePushIdOnSuccess(UpdateDigest.NotificationId);
                return updateDigestResults?.ResultString;
            }

            return updateDigestResults?.ErrorMsg;



        }

        /// <summary>
        /// Creates settings if none exist, sets the new push id and saves the settings.
        /// </summary>
        private void SavePushIdOnSuccess(string Id)
        {
            OpenSettings.MultiUseSettings = OpenSettings.MultiUseSettings ?? new EvbelioSettings.SettingsDef();
            OpenSettings.MultiUseSettings.PushNotificationId = Id;
            SettingsManager.SaveSettings(OpenSettings.MultiUseSettings);


        }
    }
}
