/*
 * Shows the All collection of a NamedColor instance in MainList, and OnButtonClicked removes its
 * first entry.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TestListBinding : ContentPage
	{
		NamedColor Colors = new NamedColor();
		public TestListBinding()
		{
			InitializeComponent();
			this.BindingContext = Colors;

			MainList.ItemsSource = Colors.All;
		}

		void OnButtonClicked(object sender, EventArgs e)
		{
			// Once the collection is empty, further clicks do nothing.
			if (Colors.All.Count > 0)
				Colors.All.RemoveAt(0);
		}
	}
}
