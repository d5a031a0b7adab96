/*
 * Loads the server root into the web view behind a modal wait screen, which the first finished
 * navigation pops before unsubscribing its handler. The toolbar item swaps in embedded license
 * text once no wait screen is modal, then disables itself so it runs at most once.
 */
using System;
using System.Linq;
using Evbelio.Mobile.EmbedResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : ContentPage
	{
		ToolbarItem toolbarUpMenu;
		public AboutPage ()
		{
			InitializeComponent ();
			LoadWaitScreen ();
			MainWebView.Source = Constants.ServerRoot.ServerRootURL;
			MainWebView.Navigated += MainWebView_Navigated;

			toolbarUpMenu = new ToolbarItem
			{
				Text = "Acknowledgements"
			};
			toolbarUpMenu.Clicked += (s, e) =>
			{
				// Clicks are ignored until the first navigation has popped the wait screen.
				if (!Navigation.ModalStack.Any(p => p.GetType() == typeof(WaitScreenGeneric)))
				{
					var html = new HtmlWebViewSource();
					html.Html = new ResourceLoader().LoadResource("Evbelio.Mobile.EmbedLicenses.txt");
					MainWebView.Source = html;
					toolbarUpMenu.IsEnabled = false;
				}
			};
			ToolbarItems.Add(toolbarUpMenu);
		}
		async void LoadWaitScreen()
		{
			await Navigation.PushModalAsync(new WaitScreenGeneric());
		}

		async void MainWebView_Navigated(object sender, WebNavigatedEventArgs e)
		{
			await Navigation.PopModalAsync();
			MainWebView.Navigated -= MainWebView_Navigated;
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the press as handled, so the page stays open.
			return true;
		}
	}
}
