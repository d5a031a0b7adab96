/*
 * Lets the user change the profile's name and phone, or replace the profile with a new basic one
 * carrying new keys while keeping the current EvbelioNumber. ModifyProfile validates the entries,
 * builds the candidate profile, and sends AlterProfileRequest signed with the current private
 * keys. On success it pushes a VerificationCodePage whose IsGoodVerificationCode callback runs
 * AlterProfileCreate with VerificationProfileConfirmationCode, which that page can set through its
 * IVerificationCodeHelper reference. Only after the server confirms is the profile saved under the
 * entered password and swapped into the shared OpenProfile and ClientSender state.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading;
using Newtonsoft.Json;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.Helpers;
using Evbelio.Mail;
using Evbelio.Mail.Transport;
using Evbelio.Mobile.EvbelioSettings;
using Evbelio.ServiceClient;
using Evbelio.Mobile.BioMetrics;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeProfilePage : ContentPage, IVerificationCodeHelper
    {
        /// <summary>
        /// Holds the error flags, the processing flag and the success flag that the page's XAML
        /// binds to.
        /// </summary>
        private ChangeProfileViewModel BindingViewModel;
        private static string DisplayAlertTitle = "Profile Change";
        private ToolbarItem toolbarModify;
        /// <summary>
        /// Cleared before each verification round so that a code left over from an earlier attempt
        /// cannot by itself trigger the final alter step.
        /// </summary>
        public ProfileConfirmationCode VerificationProfileConfirmationCode { get; set; }
        
        public ChangeProfilePage()
        {
            InitializeComponent();
            BindingViewModel = new ChangeProfileViewModel();
            this.BindingContext = BindingViewModel;
            entryPassword.Focused += EntryPassword_Focused;
            //ADD TOOLBAR ITEMS
            toolbarModify = new ToolbarItem() { Text = "Modify" };
            // Passes true like the Modify button, so only the name and phone change and the
            // existing keys are kept.
            toolbarModify.Clicked += async (s, e) => { await ModifyProfile(entryPassword.Text, true); };
            ToolbarItems.Add(toolbarModify);
            LoadPageData();
        }

        private async void EntryPassword_Focused(object sender, FocusEventArgs e)
        {
            // The comparison with true treats missing settings as biometrics disabled.
            if (EvbelioSettings.OpenSettings.MultiUseSettings?.BioMetricsEnabled == true)
            {
                var storedInfo = await DependencyService.Get<IBioMetrics>().GetPassword();
                // On failure the entry keeps whatever text it had, and the password error is
                // shown.
                if (!storedInfo.Success)
                {
                    this.labelPasswordError.Text = "Unable to get biometric password";
                    BindingViewModel.IsPasswordError = true;
                    return;
                }
                entryPassword.Text = storedInfo.Password;
            }
        }

        /// <summary>
        /// Passes false, so a new basic profile with new keys replaces the current one.
        /// </summary>
        private async void BtnReKeyModify_Clicked(object sender, EventArgs e)
        {
            await ModifyProfile(entryPassword.Text, false);
        }

        /// <summary>
        /// Runs from the constructor, so OpenProfile.MultiUseProfile must already be loaded when
        /// the page is created.
        /// </summary>
        private void LoadPageData()
        {
            entryName.Text = OpenProfile.MultiUseProfile.Profile.UnverifiedFullName;
            entryPhone.Text = OpenProfile.MultiUseProfile.Profile.MobilePhoneNumber;
        }

        private async void BtnModifyProfile_Clicked(object sender, EventArgs e)
        {
            await ModifyProfile(entryPassword.Text, true);
        }

        /// <summary>
        /// Checks name, then phone, then password, and stops at the first failure, so one error
        /// label appears per attempt. Null entries are checked as empty strings. The error flags
        /// are set here but never cleared.
        /// </summary>
        private bool ValidateInput()
        {
            //Name
            if (!RegEx.UserName.IsUserNameValid(entryName.Text ?? ""))
            {
                this.labelNameError.Text = "Must be 3 to 50 characters; no special characters";
                BindingViewModel.IsNameError = true;
                return false;
            }
            this.labelNameError.Text = "";
            //Phone
            if (!RegEx.ProfilePhoneNumber.IsPhoneNumberValid(entryPhone.Text ?? ""))
            {
                this.labelPhoneError.Text = "Must be a valid phone number: 11-13 digits";
                BindingViewModel.IsPhoneError = true;
                return false;
            }
            this.labelPhoneError.Text = "";
            //Password
            if (!RegEx.Password.IsPasswordValid(entryPassword.Text ?? ""))
            {
                this.labelPasswordError.Text = "Must be 8-32 chars long; must have a number, upper/lower and special char";
                BindingViewModel.IsPasswordError = true;
                return false;
            }
            this.labelPasswordError.Text = "";
            return true;
        }

        private PrivateProfile GetNewProfileBasedOnUserChoice(bool IsModifyOnly, string UnverifiedName, string NewPhone)
        {
            if (IsModifyOnly) //Just changing name or phone
            {
                // The JSON round trip gives a separate copy, so the live OpenProfile is not edited
                // before the server confirms the change.
                PrivateProfile modifiedProfile = JsonConvert.DeserializeObject<PrivateProfile>(OpenProfile.MultiUseProfile.GetJson());
                modifiedProfile.Profile.UnverifiedFullName = UnverifiedName;
                modifiedProfile.Profile.MobilePhoneNumber = NewPhone;
                return modifiedProfile;
            }
            //New keys
            var newKeysProfile = new NewProfile().GetNewBasicProfile(this.entryName.Text, this.entryPhone.Text);
            // Keeps the server-side identity number while everything else, keys included, is new.
            newKeysProfile.Profile.Ids.EvbelioNumber = OpenProfile.MultiUseProfile.Profile.Ids.EvbelioNumber;
            return newKeysProfile;
        }

        private async Task<TransportProfileResult> AlterProfileAfterVerificationSuccess(string password, PrivateProfile newProfile)
        {
            try
            {
                // Still signs with the old keys, because OpenProfile is replaced only after this
                // call succeeds.
                var alterResult = await App.MainClientComMgr.AlterProfileCreate(this.VerificationProfileConfirmationCode, OpenProfile.MultiUseProfile.PrivateSigningKeyBase64, OpenProfile.MultiUseProfile.PrivateEncryptKeyBase64);
                if (alterResult.Success == true)
                {
                    // Local state changes only on success: the profile is saved under the
                    // password, made current, set as the sender identity, and the sub-users are
                    // reset.
                    ProfileManager.SaveProfile(password, newProfile);
                    OpenProfile.MultiUseProfile = newProfile;
                    ClientSender.ClientIndividual = newProfile.Profile;
                    SubUserProfileManager.ResetSubUsersAfterMainPasswordChange(password);
                }
                return alterResult;
            }
            catch
            {
                // Any exception becomes null, which the caller reports as "Failed".
                return null;
            }
        }

        private async Task ComError()
        {
            BindingViewModel.IsProcessingRequest = false; //not processing
            await Application.Current.MainPage.DisplayAlert(DisplayAlertTitle, "Unable to communicate with server at this time", "Ok");
        }

        private async Task ModifyProfile(string password, bool IsModifyOnly) //IsModify is used to distinguish the modification button vs rekey
        {
            TransportProfileResult requestProfleChange = null;
            if (!ValidateInput())
            {
                return;
            }

            // Not set when validation fails; each later exit path lowers it again, in the failure
            // branches or at the end of the verification callback.
            BindingViewModel.IsProcessingRequest = true; //Working

            // If the HTTP client cannot be set up, a communication error is shown and no profile
            // is built.
            if (!await App.MainClientComMgr.InitializeHttpClient())
            {
                await ComError();
                return;
            }

            var newProfile = GetNewProfileBasedOnUserChoice(IsModifyOnly, this.entryName.Text, this.entryPhone.Text);
            try
            {
                var cts = new CancellationTokenSource();
                requestProfleChange = await App.MainClientComMgr.AlterProfileRequest(newProfile.Profile, OpenProfile.MultiUseProfile.PrivateSigningKeyBase64, OpenProfile.MultiUseProfile.PrivateEncryptKeyBase64, cts.Token);
            }
            catch
            {
                await ComError();
                return;
            }
            // A null result or Success false goes to the else branch.
            if (requestProfleChange?.Success == true)
            {
                VerificationProfileConfirmationCode = null;
                var verificationPage = new VerificationCodePage(this);
                await Navigation.PushModalAsync(verificationPage);
                // The callback is assigned after the modal push has completed.
                verificationPage.IsGoodVerificationCode = async (bool verificationReturn) =>
                {
                    // Goes on if the verification page stored a code or reported success.
                    // Otherwise only the processing flag is cleared.
                    if (this.VerificationProfileConfirmationCode != null || verificationReturn)
                    {
                        var alterResult = await AlterProfileAfterVerificationSuccess(password, newProfile); //VerificationProfileConfirmationCode is used/set in the verification page
                        if (alterResult?.Success == true)
                        {
                            BindingViewModel.IsSignUpSuccess = true;
                            // The one-second pause leaves the success state on screen before the
                            // detail is replaced. The cast needs MainPage to be a
                            // MasterDetailPage.
                            await Task.Delay(1000);
                            ((MasterDetailPage)Application.Current.MainPage).Detail = new NavigationPage(new MessagesPage());
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert(DisplayAlertTitle, alterResult?.ErrorMessage ?? "Failed", "Ok");
                        }
                    }
                    BindingViewModel.IsProcessingRequest = false;
                };
            }
            else
            {
                BindingViewModel.IsProcessingRequest = false;
                // Shows the server's error message, or "Failed" when the result is null.
                await Application.Current.MainPage.DisplayAlert(DisplayAlertTitle, requestProfleChange?.ErrorMessage ?? "Failed", "Ok");
            }
        }
    }
}
