/*
 * Encrypts and decrypts a password string with an AES key kept in the Android key store under a
 * fixed alias. Encrypt always replaces that key with a new one, then uses AES-GCM with a fresh
 * 12-byte nonce and returns the ciphertext and nonce as Base64 strings. Decrypt loads the existing
 * key and reverses the process. The key requires the user to have authenticated within the last 30
 * seconds, so both calls must follow a lock-screen confirmation.
 */
using System;
using Android.Runtime;
using Android.Security.Keystore;
using Java.Security;
using Javax.Crypto;
using Javax.Crypto.Spec;
using System.Text;
using Evbelio.Mobile.Helpers;

namespace Evbelio.Mobile.Droid
{
    static class KeyStoreHelper
    {
        /// <summary>
        /// This is the only key this helper uses, and Encrypt deletes and recreates it.
        /// </summary>
        internal const string EvbelioAndroidKeyName = "com.Evbelio.Mail.evbelio_key";

        const string androidKeyStore = "AndroidKeyStore";
        const string aesAlgorithm = "AES";
        const string cipherTransformationSymmetric = "AES/GCM/NoPadding";

        /// <summary>
        /// This is GCM's standard nonce length. The nonce is stored alongside the ciphertext
        /// because decryption needs the same value.
        /// </summary>
        const int initializationVectorLen = 12;

        private static KeyStore OpenKeyStore()
        {
            KeyStore keystore = KeyStore.GetInstance(androidKeyStore);
            // The Android key store must be loaded with Load(null) before use; it takes no file or
            // password.
            keystore.Load(null);
            return keystore;
        }

        private static void CreateKey()
        {
            KeyGenerator keyGenerator;

            keyGenerator = KeyGenerator.GetInstance(aesAlgorithm, androidKeyStore);

            // Each key is usable for 30 seconds after the user unlocks or confirms credentials.
            // Randomized encryption is turned off so Encrypt can supply its own nonce at Init,
            // which the key store would otherwise reject.
            keyGenerator.Init(new KeyGenParameterSpec.Builder(EvbelioAndroidKeyName,
                                                                KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                .SetBlockModes(KeyProperties.BlockModeGcm)
                .SetUserAuthenticationRequired(true)
                .SetUserAuthenticationValidityDurationSeconds(30)
                .SetEncryptionPaddings(KeyProperties.EncryptionPaddingNone)
                .SetRandomizedEncryptionRequired(false)
                .Build());
            keyGenerator.GenerateKey();
        }

        private static ISecretKey GetKey(KeyStore keystore, bool IsSetup = false)
        {
            ISecretKey secretKey = null;

            // Setup deletes any existing entry first. A failed delete is ignored, and a new key is
            // generated either way.
            if (IsSetup)
            {
                try
                {
                    keystore.DeleteEntry(EvbelioAndroidKeyName);
                }
                catch
                {
                    
                }
                finally
                {
                    CreateKey();
                }
            }

            try
            {
                // Null is returned if the alias is missing or the lookup throws, and cipher Init
                // then throws on the null key.
                secretKey = keystore.GetKey(EvbelioAndroidKeyName, null)?.JavaCast<ISecretKey>();
            }
            catch
            {
                //ignore
            }

            return secretKey;
        }

        internal static AndroidSharedPrefStorageHelper Encrypt(string password)
        {
            ISecretKey secretKey = GetKey(OpenKeyStore(), true);

            byte[] newIV = EncryptionHelper.GetNonceAny(initializationVectorLen);
            Cipher cipher = null;

            try
            {
                cipher = Cipher.GetInstance(cipherTransformationSymmetric);
                // 128 is the GCM tag length in bits, so the ciphertext is the plaintext length
                // plus 16 bytes; for example, a 10-byte UTF-8 password encrypts to 26 bytes.
                cipher.Init(CipherMode.EncryptMode, secretKey, new GCMParameterSpec(128, newIV));
            }
            catch (Java.Security.InvalidAlgorithmParameterException)
            {
                // When the provider rejects the GCM parameter spec, Init is retried with a plain
                // IV spec over the same nonce.
                cipher = Cipher.GetInstance(cipherTransformationSymmetric);
                cipher.Init(CipherMode.EncryptMode, secretKey, new IvParameterSpec(newIV));
            }

            var textBytes = Encoding.UTF8.GetBytes(password);
            byte[] encrypted = null;
            try
            {
                encrypted = cipher.DoFinal(textBytes);
            }
            catch (Exception)
            {
                throw;
            }

            // Base64 turns the raw bytes into text for the JSON form that BioMetrics saves in
            // shared preferences.
            AndroidSharedPrefStorageHelper sharedStorage = new AndroidSharedPrefStorageHelper
            {
                cryptPassword = Convert.ToBase64String(encrypted),
                cryptIV = Convert.ToBase64String(newIV)
            };

            return sharedStorage;
        }

        internal static string Decrypt(AndroidSharedPrefStorageHelper sharedStorage)
        {
            // A null store returns null rather than throwing.
            if (sharedStorage == null)
            {
                return null;
            }

            ISecretKey secretKey = GetKey(OpenKeyStore());

            var nonceBytes = Convert.FromBase64String(sharedStorage.cryptIV);

            Cipher cipher = null;

            try
            {
                cipher = Cipher.GetInstance(cipherTransformationSymmetric);
                cipher.Init(CipherMode.DecryptMode, secretKey, new GCMParameterSpec(128, nonceBytes));
            }
            catch (Java.Security.InvalidAlgorithmParameterException)
            {
                cipher = Cipher.GetInstance(cipherTransformationSymmetric);
                cipher.Init(CipherMode.DecryptMode, secretKey, new IvParameterSpec(nonceBytes));
            }

            var encryptedBytes = Convert.FromBase64String(sharedStorage.cryptPassword);
            // DoFinal also verifies the GCM tag, so a wrong nonce, altered data or a regenerated
            // key throws instead of returning wrong text.
            var plainBytes = cipher.DoFinal(encryptedBytes);

            return Encoding.UTF8.GetString(plainBytes);
        }
    }
}
