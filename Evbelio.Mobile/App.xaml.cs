/*
 * Sets up the app at launch and ties session state to the app lifecycle. The constructor creates
 * the shared server client, then starts the HTTP client and SQLite setup without waiting for them,
 * loads settings, wires the login callback, sets the main page and routes the timeout timer to the
 * lock screen. Login state, the IsLoggedIn and IsResuming callbacks, and the client manager are
 * static, so other pages read and subscribe to them directly. OnStart and OnResume restart the
 * timeout timer only while a profile is open, and OnSleep stops it.
 */
using System;
using Evbelio.Mobile.Constants;
using Evbelio.Mobile.Helpers;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.SQLite;
using Evbelio.Mobile.TimeOut;
using Xamarin.Forms;
using System.Net.Http;
using Evbelio.Mobile.EvbelioSettings;
using Evbelio.ServiceClient;
using System.Linq;

namespace Evbelio.Mobile
{
	public partial class App : Application
    {
        private static bool isUserLoggedIn;

        public static Action<bool> IsResuming;

        public static Action<bool> IsLoggedIn;

        public static bool IsUserLoggedIn
        {
            get
            {
                return isUserLoggedIn;
            }
            set
            {
                isUserLoggedIn = value;
                // Task.Run raises the callback without waiting, so the setter never waits for push
                // registration; while IsLoggedIn is unassigned nothing is raised.
                var isLoggedIn = IsLoggedIn;
                if (isLoggedIn != null) System.Threading.Tasks.Task.Run(() => isLoggedIn(value));
            }
        }

        public static bool PullingData { get; set; } = false;

        public static ClientComManager MainClientComMgr { get; private set; }

        public App()
		{
			InitializeComponent();

            // This runs before the constructor assigns IsLoggedIn below.
            IsUserLoggedIn = false;

            try
            {
                // The ?? keeps an existing static client if one is already set. If creation
                // throws, the error is swallowed and the field stays null, so the call in
                // InitializeComMgr fails inside its own catch.
                MainClientComMgr = MainClientComMgr ?? new ClientComManager(ServerRoot.ServerRootURL);
            }
            catch
            {
            }

            // Both setup methods are async void, so the constructor goes on before they finish;
            // GetSettings may run while SQLite setup is still in progress.
            InitializeComMgr();

            InitializeSQLite();

            GetSettings();

            HookUpToIsUserLoggedIn();

            this.MainPage = this.MainPage ?? new EvbelioMasterDetailPage();

            // Navigation is done on the main thread, so the timeout work is handed there.
            EvbelioTimeoutTimer.TimeOut = () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadTimeOutScreen();
                });
            };
        }

        private void HookUpToIsUserLoggedIn()
        {
            IsLoggedIn = async (isLoggedIn) =>
            {
                // Only a change to logged-in updates push notifications, and any failure is
                // ignored so login is not affected.
                if (isLoggedIn)
                {
                    try
                    {
                        await new UpdatePushNotifyHelper().UpdatePushNotification();
                    }
                    catch
                    {

                    }
                }
            };
        }

        private async void LoadTimeOutScreen()
        {
            if (OpenProfile.MultiUseProfile != null)
            {
                // Stops a second LockOutPage from stacking if the timeout fires while one is
                // already shown.
                if (!MainPage.Navigation.ModalStack.Any(p => p.GetType() == typeof(LockOutPage)))
                {
                    await MainPage.Navigation.PushModalAsync(new LockOutPage());
                }
            }
        }

        private void GetSettings()
        {
            try
            {
                OpenSettings.MultiUseSettings = SettingsManager.GetSettings();
            }
            catch
            {
            }
        }

        private async void InitializeComMgr()
        {
            try
            {
                await MainClientComMgr.InitializeHttpClient();
            }
            catch
            {
            }
        }

        private async void InitializeSQLite()
        {
            try
            {
                await CreateSQLiteDB.CreateEvbelioSQLiteEnvironment(SQLiteConnection.SQLiteDatabase);
            }
            catch
            {
            }
        }

        protected override void OnStart()
        {
            if (OpenProfile.MultiUseProfile != null)
            {
                EvbelioTimeoutTimer.Start();
            }
        }

        protected override void OnSleep()
        {
            // Listeners hear false before the timer stops.
            IsResuming?.Invoke(false);
            EvbelioTimeoutTimer.Stop();
        }

        protected override void OnResume()
        {
            IsResuming?.Invoke(true);

            if (OpenProfile.MultiUseProfile != null)
            {
                EvbelioTimeoutTimer.Start();
            }
        }
    }
}
