/*
 * Changes the admin password from a modal page. Set Password validates both entries, loads the
 * profile with the old password, saves it under the new one and reloads it into the shared open
 * profile. Subusers are then reset, and the new password goes to biometric storage; on success,
 * biometrics is switched on in the saved settings. Focusing the existing-password field can fill
 * it from biometric storage. Once the profile is saved, the page closes even if the subuser or
 * biometric step reports failure.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evbelio.Mobile.BioMetrics;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.EvbelioSettings;

namespace Evbelio.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChangeAdminPasswordPage : ContentPage
	{
		/// <summary>
		/// Bound as BindingContext; its error flags show the validation messages, and
		/// IsUserInputValid reads them back to decide its result.
		/// </summary>
		ChangeAdminPasswordViewModel ChangeAdminPasswordPageBindingModel;
		
		public ChangeAdminPasswordPage()
        {
			InitializeComponent();
			ChangeAdminPasswordPageBindingModel = new ChangeAdminPasswordViewModel();
			BindingContext = ChangeAdminPasswordPageBindingModel;
			btnCancel.Clicked += BtnCancel_Clicked;
			btnSetPassword.Clicked += BtnSetPassword_Clicked;
			entryPasswordExisting.Focused += EntryPasswordExisting_Focused; 
		}

        private async void EntryPasswordExisting_Focused(object sender, FocusEventArgs e)
        {
			// if the user selected biometrics, this should return a value (but not always)
			if (EvbelioSettings.OpenSettings.MultiUseSettings?.BioMetricsEnabled == true)
            {
				BiometricsStore storePass = await DependencyService.Get<IBioMetrics>().GetPassword();
				if (storePass.Success)
                {
					entryPasswordExisting.Text = storePass.Password;
                }
				// Cleared even when retrieval fails, so an earlier validation message for this
				// field is hidden once it gains focus.
				ChangeAdminPasswordPageBindingModel.IsPasswordErrorExisting = false;
            }
				
        }

        private void BtnSetPassword_Clicked(object sender, EventArgs e)
        {	
			if (! IsUserInputValid())
				return;
			ChangePassword(entryPasswordExisting.Text, entryPasswordNew.Text);
        }

		private bool GetProfileAndSaveNewPassword(string oldPassword, string newPassword)
        {	// oldPassword must test good
			// Any exception from the three steps yields false, which ChangePassword reports as
			// failed verification.
			try
            {
				PrivateProfile profile = ProfileManager.GetProfile(oldPassword);
				ProfileManager.SaveProfile(newPassword, profile);
				// Reloading with the new password keeps the shared in-memory profile matched to
				// what was just saved.
				OpenProfile.MultiUseProfile = ProfileManager.GetProfile(newPassword);
				return true;
            }
			catch
            {
				return false;
            }
		}

		private async void ChangePassword(string oldPassword, string newPassword)
		{	
			if (! GetProfileAndSaveNewPassword(oldPassword, newPassword))
            {
				await Application.Current.MainPage.DisplayAlert(Title, "Unable to verify authentication. Re-enter your password", "Ok");
				return;
			}
			// A subuser failure only warns; the change itself stands and the biometric step still
			// runs.
			if (!SubUserProfileManager.ResetSubUsersAfterMainPasswordChange(newPassword))
			{
				await Application.Current.MainPage.DisplayAlert(Title, "Unable to share new password with subusers. Change subuser password(s) manually", "Ok");
			}
			var result = await DependencyService.Get<IBioMetrics>().SetPassword(newPassword);
			if (! result.Success)
            {
				await Application.Current.MainPage.DisplayAlert(Title, result.ErrorMessage, "Ok");
			}
			else
            {
				// Settings may not exist yet, so defaults are created before biometrics is enabled
				// and saved.
				OpenSettings.MultiUseSettings = OpenSettings.MultiUseSettings ?? new SettingsDef();
				OpenSettings.MultiUseSettings.BioMetricsEnabled = true;
				SettingsManager.SaveSettings(OpenSettings.MultiUseSettings);
				await Application.Current.MainPage.DisplayAlert(Title, "Your password has been changed", "Ok");
			}
			await Navigation.PopModalAsync();
		}

        private async void BtnCancel_Clicked(object sender, EventArgs e)
        {
			await Navigation.PopModalAsync();
		}

		private bool IsUserInputValid()
        {
			try
			{
				// Null entry text is passed as an empty string.
				if (!RegEx.Password.IsPasswordValid(entryPasswordExisting.Text ?? ""))
				{
					ChangeAdminPasswordPageBindingModel.PasswordErrorExistingText = @"Must be 8-32 chars long; must have a number, upper/lower and special char";
					ChangeAdminPasswordPageBindingModel.IsPasswordErrorExisting = true;
				}
				else
				{
					ChangeAdminPasswordPageBindingModel.IsPasswordErrorExisting = false;
				}
				if (!RegEx.Password.IsPasswordValid(entryPasswordNew.Text ?? ""))
				{
					ChangeAdminPasswordPageBindingModel.IsPasswordErrorNew = true;
				}
				else
				{
					ChangeAdminPasswordPageBindingModel.IsPasswordErrorNew = false;
				}
			}
			catch { }
			// If validation threw part way, flags not yet updated keep their earlier values, and
			// the result follows them.
			if (ChangeAdminPasswordPageBindingModel.IsPasswordErrorExisting || ChangeAdminPasswordPageBindingModel.IsPasswordErrorNew)
			{
				return false;
			}
			return true;
		}
	}
}
