/*
 * Root menu-and-detail page. Whenever it appears with no open profile and no modal showing, it
 * opens login if a profile is saved, or sign-up if not. Picking a menu row builds that row's page
 * and makes it the detail.
 */
using System;
using Evbelio.Mobile.Login;
using Evbelio.Mobile.Profile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EvbelioMasterDetailPage : MasterDetailPage
    {
        public EvbelioMasterDetailPage()
        {
            InitializeComponent();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Until a profile is open, the user logs in to the saved one or signs up for one.
            if (OpenProfile.MultiUseProfile == null && Navigation.ModalStack.Count == 0)
            {
                if (ProfileManager.IsProfileAvailable())
                    await Navigation.PushModalAsync(new LoginPage());
                else
                    await Navigation.PushModalAsync(new BasicSignUpPage());
            }
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with null, which this
            // test ignores.
            if (!(e.SelectedItem is EvbelioPageItem item))
                return;

            // Pages that take a bool get the menu row's TargetArguments.
            Page page = item.TargetType.GetConstructor(new[] { typeof(bool) }) != null
                ? (Page)Activator.CreateInstance(item.TargetType, new object[] { item.TargetArguments })
                : (Page)Activator.CreateInstance(item.TargetType);

            // The menu is closed, and the selection is cleared so the same row can be picked
            // again.
            Detail = new NavigationPage(page);
            IsPresented = false;
            MasterPage.ListView.SelectedItem = null;
        }
    }
}
