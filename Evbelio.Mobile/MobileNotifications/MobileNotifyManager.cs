/*
 * Produces a signed record of this device's push notification id for the server, and decides when
 * the stored id needs updating. The id comes from the platform IPushNotify service through
 * Xamarin.Forms DependencyService. The digest signs the SHA-512 hash of the id's UTF-8 bytes with
 * the open profile's private signing key, and it carries the matching public signing key so the
 * server can check the signature.
 */
using Chaos.NaCl;
using System;
using System.Text;
using Evbelio.Mail.Message;
using Evbelio.Mobile;
using Evbelio.Mobile.Profile;

namespace Evbelio.Mobile.MobileNotifications
{
    class MobileNotifyManager
    {
        #region Server push notifications methodology
        public PushNotifyDigest CreateNotificationDigest()
        {
            return GeneratePushNotifyDigest();
        }

        PushNotifyDigest GeneratePushNotifyDigest()
        {
            string pushNotificationId = GetDevicePushNotificationId();

            // An empty id yields null instead of a digest.
            if (pushNotificationId.Length > 0)
            {
                byte[] pushNotificationIdHash = Sha512.Hash(Encoding.UTF8.GetBytes(pushNotificationId));

                string pushNotificationIdHashSignature = Signer.Sign(pushNotificationIdHash,
                    Convert.FromBase64String(OpenProfile.MultiUseProfile.PrivateSigningKeyBase64));

                return new PushNotifyDigest
                {
                    NotificationId = pushNotificationId,
                    NotificationIdHash = Convert.ToBase64String(pushNotificationIdHash),
                    NotificationIdHashSignature = pushNotificationIdHashSignature,
                    NotificationIdPk = OpenProfile.MultiUseProfile.Profile.Ids.PublicSigningKeyBase64
                };
            }
            else
                return null;
        }
        #endregion Server push notifications methodology

        public static bool IsTimeToUpdateServerWithNewId(EvbelioSettings.SettingsDef settings)
        {
            try
            {
                // Returns true whenever the stored id differs from the device's current id,
                // including when exactly one of them is null.
                return settings.PushNotificationId != GetDevicePushNotificationId() ? true : false;
            }
            catch
            {
                // If the comparison throws, for example because settings is null, the result is
                // true only when no stored id exists; a null settings counts as having none.
                return settings?.PushNotificationId == null;
            }
        }

        public static string GetDevicePushNotificationId()
        {
            return Xamarin.Forms.DependencyService.Get<IPushNotify>().PushNotificationId;
        }
    }
}
