/*
 * Modal page that collects a verification code. A valid entry is stored on the helper passed to
 * the constructor, then IsGoodVerificationCode is invoked with true and the modal is popped; Retry
 * invokes it with false and pops. IsGoodVerificationCode must be assigned before either button is
 * pressed, or invoking it throws.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificationCodePage : ContentPage
    {
        BasicVerifyViewModel BindingViewModel;
        private Helpers.IVerificationCodeHelper parent { get; set; }
        public Action<bool> IsGoodVerificationCode;

        public VerificationCodePage(Helpers.IVerificationCodeHelper basicSignUpPage)
        {
            InitializeComponent();
            parent = basicSignUpPage;
            BindingViewModel = new BasicVerifyViewModel();
            BindingContext = BindingViewModel;

            btnVerify.Clicked += BtnVerify_Clicked;
            btnRetry.Clicked += BtnRetry_Clicked;
        }

        protected override void OnAppearing()
        {
            VerifyCodeEntry.Focus();
            base.OnAppearing();
        }

        private async void BtnRetry_Clicked(object sender, EventArgs e)
        {
            IsGoodVerificationCode(false);
            await Navigation.PopModalAsync();
        }

        private async void BtnVerify_Clicked(object sender, EventArgs e)
        {
            if (IsVerificationCodeValid(VerifyCodeEntry.Text))
            {
                // Pairs the entered code with the current UTC time before reporting success.
                parent.VerificationProfileConfirmationCode = new Mail.ProfileConfirmationCode() { ConfirmationCode = new System.Collections.Generic.KeyValuePair<string, DateTime?>(VerifyCodeEntry.Text, DateTime.UtcNow) };
                IsGoodVerificationCode(true);
                await Navigation.PopModalAsync();
            }
            else
            {
                // Sets the view model's error flag and replaces the label text.
                BindingViewModel.IsVerifyCodeError = true;
                labelVerifyCode.Text = "Verification code is 8 digits long. Please re-enter";
            }
        }

        bool IsVerificationCodeValid(string VerificationCode)
        {
            // Needs exactly eight characters that int.TryParse reads under NumberStyles.None, so
            // signs and spaces are rejected: "12345678" passes, while "1234567a", "+1234567" and
            // null fail. Eight digits always fit in an int.
            return VerificationCode?.Length.Equals(8) == true && int.TryParse(VerificationCode, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int i);
        }
    }
}
