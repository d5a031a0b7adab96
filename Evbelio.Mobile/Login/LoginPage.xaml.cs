/*
 * Login screen where the main user or, in sub-user mode, a saved sub user is picked and a password
 * entered. The picker's first row is always the main user, and later rows line up with SubUsers,
 * so row i maps to SubUsers[i - 1]. A correct password opens the private profile, which is stored
 * in OpenProfile and handed to ClientSender. A sub user who must reset the password goes to
 * ProfileSubUserPage; everyone else goes to Messages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evbelio.Mobile.BioMetrics;
using Evbelio.Mobile.Constants;
using Evbelio.Mobile.EvbelioSettings;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.SubUsers;
using Evbelio.Mobile.TimeOut;
using Evbelio.ServiceClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        List<LoadSubUserPrivateProfile> SubUsers = new List<LoadSubUserPrivateProfile>();

        public LoginPage()
        {
            InitializeComponent();

            pickerUser.Items.Add(SubUserHelper.MainSubUserName);
            // Sub users are listed only when sub-user mode is on and the profiles file exists.
            // Otherwise only the main row is shown.
            if (OpenSettings.MultiUseSettings?.IsSubUserMode == true && SubUserProfileManager.IsProfilesFileAvailable())
            {
                SubUsers = SubUserProfileManager.GetLoadSubProfiles();
                SubUsers.ForEach(s => pickerUser.Items.Add(s.DisplayNameFromProfile));
            }

            // The stored password is the main user's
            entryPassword.Focused += (s, e) => { if (pickerUser.SelectedIndex == 0) FillPasswordFromBioMetrics(s, e); };
            btnLogin.Clicked += BtnLogin_Clicked;
        }

        /// <summary>
        /// A focused password entry gets the password stored behind the screen lock, when the user chose so.
        /// </summary>
        internal static async void FillPasswordFromBioMetrics(object sender, FocusEventArgs e)
        {
            // The == true comparison treats missing settings as biometrics off.
            if (OpenSettings.MultiUseSettings?.BioMetricsEnabled == true)
            {
                BiometricsStore pass = null;
                // Any failure reading the stored password leaves pass null, so the field is
                // emptied instead of keeping what was typed.
                try
                {
                    pass = await DependencyService.Get<IBioMetrics>().GetPassword();
                }
                catch { }
                ((Entry)sender).Text = pass != null ? pass.Password : "";
            }
        }

        private async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            // -1 means no row is picked.
            if (pickerUser.SelectedIndex < 0)
            {
                await DisplayAlert(Title, LoginPageStrings.SelectUserToProceed, "Ok");
                return;
            }

            // A sub user's password opens the main password shared with that sub user.
            LoadSubUserPrivateProfile subUser = pickerUser.SelectedIndex == 0 ? null : SubUsers[pickerUser.SelectedIndex - 1];
            PrivateProfile profile;
            try
            {
                string password = entryPassword.Text ?? "";
                // Any exception here, from either call, is treated as bad credentials.
                profile = ProfileManager.GetProfile(subUser == null ? password : SubUserProfileManager.GetSharedPassword(password, subUser));
            }
            catch
            {
                await DisplayAlert(Title, UserTextValidationConstants.UnableToLoginInvalidCredentials, "Ok");
                return;
            }

            // OpenProfile is set only after a successful open, so a failed attempt leaves it
            // unchanged.
            OpenProfile.IsSubUserDelegateLogin = subUser != null;
            OpenProfile.SubUserInfo = subUser;
            OpenProfile.MultiUseProfile = profile;
            ClientSender.ClientIndividual = profile.Profile;

            if (subUser?.SubUserProfile.NeedToResetPassword == true)
            {
                await Navigation.PushModalAsync(new ProfileSubUserPage(true));
                // The reset page goes on top of the modal stack and login stays below it.
                return;
            }
            await NavigateToMessages();
        }

        /// <summary>
        /// After a login: the menu for the logged-in user, the login pages closed, Messages shown
        /// and the idle timer started.
        /// </summary>
        internal static async Task NavigateToMessages()
        {
            App.IsUserLoggedIn = true;
            // MainPage must be a MasterDetailPage whose Master is an EvbelioMasterPage; otherwise
            // the casts throw.
            var main = (MasterDetailPage)Application.Current.MainPage;
            ((EvbelioMasterPage)main.Master).LoadMenuListAndHeaderUserName();

            // Every modal page is popped, however many are stacked, so the detail is visible.
            while (main.Navigation.ModalStack.Count > 0)
                await main.Navigation.PopModalAsync();

            main.Detail = new NavigationPage(new MessagesPage());
            EvbelioTimeoutTimer.Start();
        }

        protected override bool OnBackButtonPressed()
        {
            // The back press is swallowed so login cannot be dismissed.
            return true;
        }
    }
}
