/*
 * A Xamarin.Forms menu page that lists navigation entries in an observable collection shown by its
 * list view, and puts the signed-in user's name in the header. The constructor only wires the
 * empty collection to the list. LoadMenuListAndHeaderUserName must be called afterwards to add the
 * entries, which depend on the sub-user admin check and on whether a delegate login is active. It
 * also hooks the header button so that admins get a password-change page.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evbelio.Mobile.SubUsers;
using Evbelio.Mobile.Profile;

namespace Evbelio.Mobile
{
    /// <summary>
    /// A menu entry record whose TargetType is SingleMessagePage until a caller assigns another
    /// page type.
    /// </summary>
    public class EvbelioMenuItem
    {
        public EvbelioMenuItem()
        {
            TargetType = typeof(SingleMessagePage);
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public Type TargetType { get; set; }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EvbelioMasterPage : ContentPage
    {
        /// <summary>
        /// Exposes the menu list control, which is assigned at the end of the constructor, so that
        /// outside code can reach it.
        /// </summary>
        public ListView ListView;

        MainEvbelioMasterViewModel MainBindingModel;

        /// <summary>
        /// Starts empty; because it is observable, the list view shows entries added later without
        /// being rebound.
        /// </summary>
        ObservableCollection<EvbelioPageItem> MenuItems = new ObservableCollection<EvbelioPageItem>();
        public EvbelioMasterPage()
        {
            InitializeComponent();

            MainBindingModel = new MainEvbelioMasterViewModel();
            BindingContext = MainBindingModel;

            // The "." path binds ItemsSource to the list's own BindingContext, which is set to
            // MenuItems next, and the same collection is then also assigned directly.
            MenuItemsListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding(".", mode: BindingMode.Default, stringFormat: null, converter: null, source: null));
            MenuItemsListView.BindingContext = MenuItems;

            MenuItemsListView.ItemsSource = MenuItems;

            ListView = MenuItemsListView;
        }

        /// <summary>
        /// Subscribed only for admins, and opens the password page modally on top of the current
        /// navigation.
        /// </summary>
        private async void BtnHeaderButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new ChangeAdminPasswordPage());
        }

        public void LoadMenuListAndHeaderUserName()
        {
            var about = new EvbelioPageItem() { Title = "About", IconSource = "about.png", TargetType = typeof(AboutPage) };
            var settingsAdmin = new EvbelioPageItem() { Title = "Profile", IconSource = "settings.png", TargetType = typeof(ChangeProfilePage) };
            // Inbox and sent box share MessagesPage and differ only by TargetArguments, true for
            // received and false for sent.
            var settingsSubUser = new EvbelioPageItem() { Title = "Sub Profile", IconSource = "settings.png", TargetType = typeof(ProfileSubUserPage), TargetArguments = false };
            var inbox = new EvbelioPageItem() { Title = "Messages", IconSource = "albums.png", TargetType = typeof(MessagesPage), TargetArguments = true };
            var sentBox = new EvbelioPageItem() { Title = "Sent Messages", IconSource = "paper_plane.png", TargetType = typeof(MessagesPage), TargetArguments = false };
            var contacts = new EvbelioPageItem() { Title = "My Contacts", IconSource = "contacts.png", TargetType = typeof(ContactsListPage) };
            var createSubUsers = new EvbelioPageItem() { Title = "Sub Users", IconSource = "menu.png", TargetType = typeof(CreateSubUsersPage) };

            // Each call appends entries, so calling this twice lists every item twice.
            if (SubUserHelper.ShouldBeEnabled(SubUserHelper.ControlFunctionType.Admin))
            {
                MenuItems.Add(settingsAdmin);
            }
            if (OpenProfile.IsSubUserDelegateLogin)
            {
                MenuItems.Add(settingsSubUser);
            }
            MenuItems.Add(inbox);
            MenuItems.Add(sentBox);
            if (SubUserHelper.ShouldBeEnabled(SubUserHelper.ControlFunctionType.Admin))
            {
                MenuItems.Add(contacts);
            }
            if (SubUserHelper.ShouldBeEnabled(SubUserHelper.ControlFunctionType.Admin))
            {
                MenuItems.Add(createSubUsers);
            }

            MenuItems.Add(about);

            // Every call adds another handler, so repeated calls open the modal page more than
            // once per click.
            if (SubUserHelper.ShouldBeEnabled(SubUserHelper.ControlFunctionType.Admin))
            {
                btnHeaderButton.Clicked += BtnHeaderButton_Clicked;
            }
            LoadUserName();
        }

        void LoadUserName()
        {
            // Delegate logins show the sub-user's display name, and all other logins show the main
            // profile's unverified full name.
            lblUserName.Text = OpenProfile.IsSubUserDelegateLogin ? OpenProfile.SubUserInfo.DisplayNameFromProfile : OpenProfile.MultiUseProfile.Profile.UnverifiedFullName;
        }

        class MainEvbelioMasterViewModel : INotifyPropertyChanged
        {

            void XAMLCode()
            {

            }
            public event PropertyChangedEventHandler PropertyChanged;
            void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                // The event is raised only when a handler is attached.
                if (PropertyChanged == null)
                    return;

                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
