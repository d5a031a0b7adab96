/*
 * Loads the server's Htmlpage.aspx into a view and shows an alert with any data its script passes
 * to the registered action.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evbelio.Mobile.Helpers;

using Evbelio.Mobile.Views;
namespace Evbelio.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmClientByCCPage : ContentPage
	{
		public ConfirmClientByCCPage ()
		{
			// Creates the XAML-declared view, which the following lines need to exist.
			InitializeComponent ();
            ConfirmClientByCCView.Uri = Constants.ServerRoot.ServerRootURL + "/Htmlpage.aspx";
            ConfirmClientByCCView.RegisterAction((data) =>
            {
                DisplayAlert("Alert", "Callback from javascript: " + data, "OK");
            });
        }
	}
}
