/*
 * Shows a spinner and message while work runs, then closes itself as a modal page. Each setter
 * writes one WaitViewModel property, and the XAML bindings redraw from it. The page's colour is
 * saved at construction, and alpha changes reuse it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class WaitScreenGeneric: ContentPage
    {
        internal WaitViewModel WaitBindViewModel { get; set; }
        Color WaitBackgroundColorOriginal { get; set; } = Color.Transparent;
        public WaitScreenGeneric()
        {
            InitializeComponent ();
            WaitBindViewModel = new WaitViewModel();
            this.BindingContext = WaitBindViewModel;
            // Read after InitializeComponent so any colour set in XAML is the one kept.
            WaitBackgroundColorOriginal = BackgroundColor;
        }

        void BtnCloseTesting_Clicked(object sender, EventArgs e)
        {
            ShowCompletedAsync(1000);
        }

        /// <summary>
        /// Pops whatever modal page is on top, so this page must have been pushed with
        /// PushModalAsync and still be topmost after the delay.
        /// </summary>
        public async void ShowCompletedAsync( int delay = 1000 )
        {
            WaitBindViewModel.IsProcessActive = false;
            await Task.Delay(delay);
            await Navigation.PopModalAsync();
        }

        public void SetBackGroundAlpha(double alpha)
        {
            // Only alpha changes, e.g. 0.5 keeps the saved RGB at half opacity.
            this.BackgroundColor = Color.FromRgba(WaitBackgroundColorOriginal.R, WaitBackgroundColorOriginal.G, WaitBackgroundColorOriginal.B, alpha);
        }

        public void SetActivityIndicatorTextMessage( string val)
        {
            WaitBindViewModel.ActivityIndicatorTextMessage = val;
        }

        public void SetEndOfProcessTextMessage(string val)
        {
            WaitBindViewModel.EndOfProcessTextMessage = val;
        }

        public void SetEndOfProcessIcon(string val)
        {
            WaitBindViewModel.EndOfProcessIcon = val;
        }


        protected override bool OnBackButtonPressed()
        {
            // True consumes the press, so back cannot close the page early.
            return true;
        }
    }
}
