/*
 * Runs a sign-up screen that checks name, phone and password input, asks the server for a new
 * profile, then opens a modal verification-code page. That page gets this page as its helper and
 * is handed a callback; the callback asks the server to create the profile with
 * VerificationProfileConfirmationCode. On success the profile is saved under the entered password,
 * made the open profile, and the app switches to the messages page. A nested view model holds
 * busy, error and success flags that the XAML binds to through BindingContext.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Evbelio.ServiceClient;

using Evbelio.Mobile.FrontFacing;
using Evbelio.Mail.Transport;
using Evbelio.Mail;
using Evbelio.Mobile.Profile;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasicSignUpPage : ContentPage, Helpers.IVerificationCodeHelper
    {

        //Property
        public ProfileConfirmationCode VerificationProfileConfirmationCode { get; set; }
        //***************************************  MVVM for page busy indicator    *********************************************

        class BasicSignUpViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Backing fields for the bound flag properties below; each setter raises
            /// PropertyChanged even when the value does not change.
            /// </summary>
            bool ProcRequest;
            bool NameError;
            bool PhoneError;
            bool PasswordError;
            bool SignUpSuccess;
            public bool IsProcessingRequest
            {
                set { ProcRequest = value; OnPropertyChanged(nameof(IsProcessingRequest)); }
                get { return ProcRequest; }
            }
            public bool IsPhoneError
            {
                set { PhoneError = value; OnPropertyChanged(nameof(IsPhoneError)); }
                get { return PhoneError; }
            }
            public bool IsNameError
            {
                set { NameError = value; OnPropertyChanged(nameof(IsNameError)); }
                get { return NameError; }
            }
            public bool IsPasswordError
            {
                set { PasswordError = value; OnPropertyChanged(nameof(IsPasswordError)); }
                get { return PasswordError; }
            }
            public bool IsSignUpSuccess
            {
                set { SignUpSuccess = value; OnPropertyChanged(nameof(IsSignUpSuccess)); }
                get { return SignUpSuccess; }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Every setter passes nameof explicitly, so the CallerMemberName default is not relied
            /// on here.
            /// </summary>
            void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = "")
            {
                // With no subscribers the event is null and nothing is raised.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

            }

            //Constructor

            public BasicSignUpViewModel() { }
        }
        /***********************************************************************/
        private BasicSignUpViewModel BindingViewModel;
        /***********************************************************************/


        static readonly String DisplayAlertTitle = "New Profile";


        /************************************ Begin GUI controls for Basic Sign-up ***************/
        public BasicSignUpPage()
        {
            // Controls are created first, then the view model becomes the binding source so XAML
            // bindings read its flags.
            InitializeComponent();
            BindingViewModel = new BasicSignUpViewModel();
            this.BindingContext = this.BindingViewModel;
        }

        /// <summary>
        /// Checks name, phone and password in that order and stops at the first failure. Example: a
        /// valid name and a bad phone clears the name label, shows the phone message, sets
        /// IsPhoneError and returns false without checking the password. A null Text is passed as
        /// "" so the validators always get a string.
        /// </summary>
        private bool ValidateInput()
        {
            //name
            if (!RegEx.UserName.IsUserNameValid(entryName.Text ?? ""))
            {
                labelNameError.Text = "Must be 3 to 50 characters; no special characters";
                BindingViewModel.IsNameError = true;
                return false;
            }
            else
            {
                labelNameError.Text = "";
            }

            //phone number
            if (!RegEx.ProfilePhoneNumber.IsPhoneNumberValid(entryPhone.Text ?? ""))
            {
                labelPhoneError.Text = "Must be a valid phone number: 11-13 digits";
                BindingViewModel.IsPhoneError = true;
                return false;
            }
            else
            {
                labelPhoneError.Text = "";
            }

            //password
            if (!RegEx.Password.IsPasswordValid(entryPassword.Text ?? ""))
            {
                labelPasswordError.Text = "Must be 8-32 chars long; must have a number, upper/lower and special char";
                BindingViewModel.IsPasswordError = true;
                return false;
            }
            else
            {
                labelPasswordError.Text = "";
            }
            return true;
        }


        /// <summary>
        /// Sign-up runs in two server steps: a new-profile request here, then profile creation
        /// inside the verification callback once a code is available.
        /// </summary>
        async void OnSignupClicked(object sender, EventArgs e)
        {
            TransportProfileResult ProfileRequestResult = null;

            // On invalid input nothing has set the busy flag yet, so returning here needs no
            // reset.
            if (!ValidateInput())
            {
                return;
            }

            BindingViewModel.IsProcessingRequest = true;
            // If the HTTP client cannot be initialized, ComError clears the busy flag and alerts
            // the user.
            if (!await App.MainClientComMgr.InitializeHttpClient())
            { await ComError(); return; }

            //1b. local prep
            PrivateProfile newProfile = new NewProfile().GetNewBasicProfile(entryName.Text, entryPhone.Text);

            // The new profile's Profile is assigned to ClientSender.ClientIndividual before the
            // request is sent.
            ClientSender.ClientIndividual = newProfile.Profile;

            /********************** 2. Send Request for New Profile (besides verification, acquires server generated I.D.) */


            try
            {
                // Any exception from the request is caught and reported through ComError, which
                // also clears the busy flag.
                ProfileRequestResult = await App.MainClientComMgr.NewProfileRequest("", newProfile.PrivateSigningKeyBase64, newProfile.PrivateEncryptKeyBase64);
            }
            catch
            {
                await ComError(); return;
            }
            // respond to service answer

            if (true == ProfileRequestResult.Success)
            {
                //Prompt user for email verification code; client can trigger multiple times 
                VerificationProfileConfirmationCode = null;

                // The page is handed this page as its IVerificationCodeHelper, which exposes
                // VerificationProfileConfirmationCode.
                VerificationCodePage verificationPage = new VerificationCodePage(this);
                // The callback below is attached after the modal is pushed, and it stays attached,
                // so each invocation runs the create step again.
                await Navigation.PushModalAsync(verificationPage);

                //In .Net core, C# can't call thru a Config page to access this page's execution/code. So use Action<t>.
                verificationPage.IsGoodVerificationCode = new Action<bool>(async delegate (bool verificationReturn)
                {
                    // Proceeds when a confirmation code has been stored or the page reports true.
                    // If neither holds, only the busy flag is cleared at the end.
                    if ((null != VerificationProfileConfirmationCode) || verificationReturn)
                    {
                        //3b. Create New Profe EXEC - send verification code to service 
                        try
                        {
                            // Passes the stored code, which is null when the page reported true
                            // without one, together with the same keys used in the request.
                            TransportProfileResult ProfileCreateResult = await App.MainClientComMgr.NewProfileCreate(VerificationProfileConfirmationCode, newProfile.PrivateSigningKeyBase64, newProfile.PrivateEncryptKeyBase64);
                            if (true == ProfileCreateResult.Success)
                            {//hurray!
                                //1c.Save new profile
                                ProfileManager.SaveProfile(entryPassword.Text, newProfile);
                                //Update OpenProfile for immediate messaging use.
                                OpenProfile.MultiUseProfile = newProfile;

                                // Busy is cleared before the success flag is set, so the indicator
                                // stops while the success state shows.
                                BindingViewModel.IsProcessingRequest = false; //seems mandatory in in Navigation.Modal?
                                BindingViewModel.IsSignUpSuccess = true;

                                // The one-second pause keeps the success state on screen before
                                // navigation.
                                await Task.Delay(1000); //brief pause before nav to Messages
                                App.IsUserLoggedIn = true; //push to messages.
                                await NavigateToMessagesOnLogin();

                            }
                            else //ProfileCreateResult not successful
                            {
                                // Shows the server's error message, or "Failed" when there is
                                // none. The modal stays open for another attempt.
                                await DisplayAlert(DisplayAlertTitle, ((ProfileCreateResult?.ErrorMessage) != null) ? ProfileCreateResult.ErrorMessage : "Failed", "Ok");
                                //So user can rety verification codes and there's no limit to failing code attempts
                            }
                        }//got reply from server
                        catch //couldn't communicte with sever
                        {
                            // Reached when the create call throws. The busy flag is then cleared
                            // by the line after this block.
                            await DisplayAlert(DisplayAlertTitle, "Error communicating with the server. Unable to create Profile", "Ok");
                        }
                    }
                    // Runs after each pass through the callback, whether it succeeded, failed,
                    // threw or skipped creation.
                    BindingViewModel.IsProcessingRequest = false;
                });//IsGoodVerificationCode

            }//ProfileReasults from New Profile request
            else
            {
                // A request that came back unsuccessful clears busy before showing the server's
                // message or "Failed".
                BindingViewModel.IsProcessingRequest = false;
                await DisplayAlert(DisplayAlertTitle, ((ProfileRequestResult?.ErrorMessage) != null) ? ProfileRequestResult.ErrorMessage : "Failed", "Ok");
            }

        }//new Profile  CLICKED
        /// <summary>
        /// Refreshes the master menu and header name, pops the verification modal, then replaces
        /// the detail page with a new messages page.
        /// </summary>
        private async Task NavigateToMessagesOnLogin()
        {
            //Update LoggedIn list.
            ((EvbelioMasterPage)((MasterDetailPage)Application.Current.MainPage).Master).LoadMenuListAndHeaderUserName();

            // The modal is popped before the detail is replaced, so the messages page is visible
            // once navigation ends.
            await Navigation.PopModalAsync();
            ((MasterDetailPage)Application.Current.MainPage).Detail = new NavigationPage(new MessagesPage());


        }
        /// <summary>
        /// Shared handler for communication failures: it clears the busy flag before the alert so
        /// the indicator stops while the message shows.
        /// </summary>
        async Task ComError()
        {
            BindingViewModel.IsProcessingRequest = false;
            await DisplayAlert(DisplayAlertTitle, "Unable to communicate with server at this time", "Ok");
        }

    }
}
