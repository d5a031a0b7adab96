/*
 * Lock screen that asks again for the logged-in user's password. The back button is swallowed, so
 * the page can be left only by unlocking. A password that opens the profile closes the page and
 * restarts the idle timer.
 */
using System;
using Evbelio.Mobile.Constants;
using Evbelio.Mobile.Login;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.TimeOut;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockOutPage : ContentPage
    {
        public LockOutPage()
        {
            InitializeComponent();
            // The stored password is the main user's
            entryPassword.Focused += (s, e) => { if (!OpenProfile.IsSubUserDelegateLogin) LoginPage.FillPasswordFromBioMetrics(s, e); };
            btnUnlock.Clicked += BtnUnlock_Clicked;
        }

        private async void BtnUnlock_Clicked(object sender, EventArgs e)
        {
            // The password of whoever is logged in: a delegate's opens the shared main password.
            try
            {
                string password = entryPassword.Text ?? "";
                // The returned profile is discarded; only whether opening it throws matters.
                ProfileManager.GetProfile(OpenProfile.IsSubUserDelegateLogin ? SubUserProfileManager.GetSharedPassword(password, OpenProfile.SubUserInfo) : password);
            }
            catch
            {
                await DisplayAlert(Title, LockOutPageStrings.PasswordErrorUnableToLogin, "Ok");
                return;
            }
            await Navigation.PopModalAsync();
            EvbelioTimeoutTimer.Start();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the lock stays up.
            return true;
        }
    }
}
