/*
 * Lets the logged-in sub-user set a new password. The constructor fills the name and type labels
 * from OpenProfile.SubUserInfo and wires the save button. The save handler checks the new
 * password, changes it through SubUserProfileManager and reloads the sub-user's profile into
 * OpenProfile. The constructor's flag decides where a successful save leads (the messages screen
 * or an alert) and whether the hardware back button is swallowed.
 */
using System;
using System.Linq;
using Evbelio.Mobile.Constants;
using Evbelio.Mobile.Login;
using Evbelio.Mobile.Profile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileSubUserPage : ContentPage
    {
        bool IsPasswordResetRequired { get; set; }

        public ProfileSubUserPage(bool IsPasswordResetRequired)
        {
            InitializeComponent();
            this.IsPasswordResetRequired = IsPasswordResetRequired;

            labelName.Text = OpenProfile.SubUserInfo?.DisplayNameFromProfile;
            labelType.Text = OpenProfile.SubUserInfo?.SubUserType.ToString();

            // The page is left through the menu; one whose password must be reset cannot be left before it is.
            btnCancel.IsVisible = false;
            btnSave.Clicked += BtnSave_Clicked;
        }

        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            // A null entry is checked as an empty string; when the check fails, only the error
            // label changes and nothing is sent.
            if (!RegEx.Password.IsPasswordValid(entryPasswordNew.Text ?? ""))
            {
                labelError.Text = RegExConstants.PasswordInvalidDefault;
                return;
            }

            try
            {
                SubUserProfileManager.ChangeLoggedInSubUserPassword(entryPasswordNew.Text, entryPasswordCurrent.Text ?? "");
            }
            catch
            {
                // Any exception from the change ends in this same alert, and
                // OpenProfile.SubUserInfo is left as it was.
                await DisplayAlert(Title, UserTextValidationConstants.UnableToValidatePassword, "Ok");
                return;
            }
            // The key is read before OpenProfile.SubUserInfo is replaced, so the reload can pick
            // the same sub-user out of the fresh list instead of keeping the old object.
            string subUserKey = OpenProfile.SubUserInfo.SubUserCryptPkFromProfile;
            OpenProfile.SubUserInfo = SubUserProfileManager.GetLoadSubProfiles().First(s => s.SubUserCryptPkFromProfile == subUserKey);
            labelError.Text = "";

            if (IsPasswordResetRequired)
            {
                await LoginPage.NavigateToMessages();
            }
            else
            {
                await DisplayAlert(Title, ChangeAdminPasswordPageStrings.SuccessPasswordChanged, "Ok");
            }
        }

        /// <summary>
        /// True marks the back press as handled, so a sub-user who must reset the password cannot
        /// go back; false lets the usual back navigation run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return IsPasswordResetRequired;
        }
    }
}
