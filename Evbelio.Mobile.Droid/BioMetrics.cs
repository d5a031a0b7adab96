/*
 * Stores and retrieves the account password behind the device lock screen. SetPassword and
 * GetPassword each create a task, show the system confirm-credential screen, and register a
 * callback that MainActivity.OnActivityResult invokes with whether the user passed. The callback
 * either encrypts the password with the key-store key into shared preferences or decrypts it back,
 * then completes the task. Without a secure lock screen the task completes at once as a failure.
 */
using Android.App;
using Android.Preferences;
using Android.Widget;
using System;
using System.Threading.Tasks;
using Evbelio.Mobile.BioMetrics;
using Evbelio.Mobile.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Evbelio.Mobile.Droid.BioMetrics))]
namespace Evbelio.Mobile.Droid
{
    internal class BioMetrics : IBioMetrics
    {
        /// <summary>
        /// Set by IsSecuritySetup and reused by ShowAuthenticationScreen, so the security check
        /// must run first.
        /// </summary>
        KeyguardManager keyguardManager;

        /// <summary>
        /// Called by MainActivity for the login and setup request codes respectively; each call of
        /// GetPassword or SetPassword replaces the matching one.
        /// </summary>
        internal Action<bool> IsUserAuthenticatedForLogin;
        internal Action<bool> IsUserAuthenticatedForSetup;

        const string SharedPreferencesCryptoStore = "EvbelioPasswordCrypt";
        const string CryptoErrorGeneric = "Error accessing key store.Please login manually";

        /// <summary>
        /// The callbacks read this property when they run, so they complete whichever request was
        /// started most recently.
        /// </summary>
        TaskCompletionSource<BiometricsStore> taskCompletionSource { get; set; }

        /// <summary>
        /// Registering with the activity at construction lets OnActivityResult route lock-screen
        /// results back to this object.
        /// </summary>
        public BioMetrics()
        {
            UpdateMainActivityInstance();
        }

        void UpdateMainActivityInstance()
        {
            MainActivity.Instance.BioMetricsInstance = this;
        }

        public Task<BiometricsStore> GetPassword()
        {
            taskCompletionSource = new TaskCompletionSource<BiometricsStore>();
            // Re-registered on every call because a recreated activity starts with no
            // BioMetricsInstance.
            UpdateMainActivityInstance();

            if (IsSecuritySetup())
            {
                // The outcome comes back asynchronously through OnActivityResult under the login
                // request code, which invokes the callback assigned below.
                ShowAuthenticationScreen();

                IsUserAuthenticatedForLogin = new Action<bool>(b =>
                {
                    if (b)
                    {
                        try
                        {
                            // Any exception while reading or decrypting the stored data is
                            // reported as the generic key-store error instead of propagating.
                            string password = KeyStoreHelper.Decrypt(AndroidSharedPrefStorageHelper.FromJson(GetEncryptedBase64CryptoStore()));
                            taskCompletionSource.SetResult(new BiometricsStore { Success = b, ErrorMessage = "", Password = password });
                        }
                        catch (Exception)
                        {
                            taskCompletionSource.SetResult(new BiometricsStore { Success = false, ErrorMessage = CryptoErrorGeneric, Password = "" });
                        }
                    }
                    else
                    {
                        taskCompletionSource.SetResult(new BiometricsStore { Success = b, ErrorMessage = "", Password = "" });
                    }
                });
            }
            else
            {
                // With no secure lock screen the call fails immediately with an empty message,
                // because the toast from IsSecuritySetup has already told the user.
                taskCompletionSource.SetResult(new BiometricsStore { Success = false, ErrorMessage = "", Password = "" });
            }

            return taskCompletionSource.Task;
        }

        public Task<BiometricsStore> SetPassword(string password)
        {
            taskCompletionSource = new TaskCompletionSource<BiometricsStore>();

            if (IsSecuritySetup())
            {
                // False selects the setup request code, so MainActivity invokes the setup
                // callback.
                ShowAuthenticationScreen(false);

                IsUserAuthenticatedForSetup = new Action<bool>(b =>
                {
                    if (!b)
                    {
                        taskCompletionSource.SetResult(new BiometricsStore { Success = false, ErrorMessage = "", Password = "" });
                        return;
                    }
                    try
                    {
                        // Encrypt deletes and regenerates the key each time, so a previously saved
                        // password can no longer be decrypted and is overwritten just after.
                        AndroidSharedPrefStorageHelper store = KeyStoreHelper.Encrypt(password);
                        SaveCryptStore(store.Json());

                        taskCompletionSource.SetResult(new BiometricsStore { Success = true, ErrorMessage = "", Password = "" });
                    }
                    catch (Exception)
                    {
                        taskCompletionSource.SetResult(new BiometricsStore { Success = false, ErrorMessage = CryptoErrorGeneric, Password = "" });
                    }
                });
            }
            else
            {
                taskCompletionSource.SetResult(new BiometricsStore { Success = false, ErrorMessage = "", Password = "" });
            }

            return taskCompletionSource.Task;
        }

        private string GetEncryptedBase64CryptoStore()
        {
            var prefs = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            return prefs.GetString(SharedPreferencesCryptoStore, null);
        }

        private void SaveCryptStore(string CryptoStoreBase64)
        {
            var prefs = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            var prefEditor = prefs.Edit();
            prefEditor.PutString(SharedPreferencesCryptoStore, CryptoStoreBase64);
            // Apply writes to disk asynchronously, but later reads of the preferences see the new
            // value immediately.
            prefEditor.Apply();
        }

        private bool IsSecuritySetup()
        {
            // IsKeyguardSecure is true only when a PIN, pattern or password lock is set, which the
            // confirm-credential screen needs.
            keyguardManager = (KeyguardManager)MainActivity.Instance.GetSystemService(Android.Content.Context.KeyguardService);

            if (!keyguardManager.IsKeyguardSecure)
            {
                Toast.MakeText(MainActivity.Instance, "Secure lock screen isn't set up.\nGo to 'Settings -> Security -> Screen lock' to set up a lock screen", ToastLength.Short).Show();
                return false;
            }

            return true;
        }

        private void ShowAuthenticationScreen(bool IsForLogin = true)
        {
            // Null title and description make the system use its default text. The intent is null
            // when no secure lock is set, and then nothing is launched.
            var intent = keyguardManager.CreateConfirmDeviceCredentialIntent(null, null);
            if (intent != null)
            {
                MainActivity.Instance.StartActivityForResult(intent, (IsForLogin) ? MainActivity.BioMetricsLoginScanId : MainActivity.BioMetricsSetupScanId);
            }
        }
    }
}
