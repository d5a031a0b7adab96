/*
 * Loads the device's contacts through a dependency-service loader, keeps only those with a phone
 * number in evbelioContacts, and shows them in MainList. A search bar filters that list by name or
 * number. A toolbar item switches an invitation mode that narrows the list to invitable contacts,
 * and the invite button sends invitations to the contacts marked for notify. Outside invitation
 * mode, tapping a contact hands its phone number to the SelectedItems callback. Search and the
 * toolbar item stay disabled until a load succeeds.
 */
namespace Evbelio.Mobile
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Evbelio.Mobile.FrontFacing;
    using Evbelio.Mobile.Helpers;
    using Evbelio.Mobile.SQLite;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ContactsListPage : ContentPage
    {
        /// <summary>
        /// Backing list for the page. Search filters from it, while invitation mode overwrites it
        /// with the invitable subset, so only a reload brings back every contact.
        /// </summary>
        private List<EvbelioContacts> evbelioContacts;
        private ContactsListViewModel contactsListViewModel { get; set; }
        /// <summary>
        /// Set by the caller. It receives a one-element list holding the tapped contact's phone
        /// number.
        /// </summary>
        public Action<List<string>> SelectedItems;
        private ToolbarItem toolbarUpMenu { get; set; }

        public ContactsListPage()
        {
            InitializeComponent();

            contactsListViewModel = new ContactsListViewModel();
            BindingContext = contactsListViewModel;

            // Starts disabled so the mode cannot be switched before contacts exist.
            // LoadContactsAndEnableInviteControls enables it.
            toolbarUpMenu = new ToolbarItem { Text = "Invite", IsEnabled = false };
            // Entering invitation mode filters the current list. Leaving it reloads from the
            // loader, because the filter replaced the full list.
            toolbarUpMenu.Clicked += async (s, e) =>
            {
                var currMode = contactsListViewModel.IsModeInvitation;
                contactsListViewModel.IsModeInvitation = !currMode;
                toolbarUpMenu.Text = contactsListViewModel.IsModeInvitation ? "Cancel" : "Invite";
                if (contactsListViewModel.IsModeInvitation)
                {
                    await FilterOutToInvitableOnly();
                }
                else
                {
                    LoadContactsAndEnableInviteControls();
                }
            };
            ToolbarItems.Add(toolbarUpMenu);

            searchContacts.SearchCommand = new Command(async () =>
            {
                // Null or empty text restores the full list.
                if (searchContacts.Text?.Length > 0)
                {
                    List<EvbelioContacts> searchedList = null;
                    var compoundNameLower = searchContacts.Text.ToLower();
                    try
                    {
                        await Task.Run(() =>
                        {
                            // Contacts with a null name or number never appear in search results,
                            // although the full list can include contacts with no name.
                            searchedList = evbelioContacts?.Where(i => i.CompoundName != null && i.PhoneNumber != null)
                                .Where((i) => i.CompoundName.ToLower().Contains(compoundNameLower)
                                            || i.PhoneNumber.Contains(searchContacts.Text))
                            .ToList();
                        });
                    }
                    catch { }
                    if (searchContacts.Text?.ToLower() == compoundNameLower)
                    {
                        MainList.ItemsSource = searchedList;
                    }
                }
                else
                {
                    MainList.ItemsSource = evbelioContacts;
                }
            });
            // Enabled only once a load succeeds.
            searchContacts.IsEnabled = false;

            MainList.HasUnevenRows = true;
            // An async void call, so the constructor finishes before the contacts arrive.
            LoadContactsAndEnableInviteControls();

            searchContacts.TextChanged += SearchContacts_TextChanged;
            MainList.ItemTapped += MainList_ItemTapped;
            btnInvite.Clicked += BtnInvite_Clicked;
        }

        private void SearchContacts_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs the search on every keystroke, not only on submit.
            if (searchContacts.SearchCommand.CanExecute(null))
            {
                searchContacts.SearchCommand.Execute(null);
            }
        }

        private void AddPaddingWhenDisplayModal()
        {
            // Adds a 30-unit top padding only on iOS and only while a page of this type is on the
            // modal stack.
            if (Navigation.ModalStack.Any((p) => p.GetType() == typeof(ContactsListPage))
                && Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(0, 30, 0, 0);
            }
        }

        private async Task FilterOutToInvitableOnly()
        {
            try
            {
                if (contactsListViewModel.IsModeInvitation)
                {
                    // Replaces the backing list. On failure the catch resets the mode and the
                    // toolbar text, so the page does not stay in a half-switched state.
                    evbelioContacts = await new ContactsInviteHelper().GetContactsWhoWeCanInvite(evbelioContacts);
                    MainList.ItemsSource = evbelioContacts;
                }
            }
            catch
            {
                contactsListViewModel.IsModeInvitation = false;
                toolbarUpMenu.Text = "Invite";
                await DisplayAlert(Title, "Unable to find contacts to invite", "OK");
            }
        }

        /// <summary>
        /// Returns false if ItemsSource is not a List&lt;EvbelioContacts&gt; (the null cast throws
        /// and is swallowed), if the list is empty, or if nothing is marked.
        /// </summary>
        private bool IsThereAnyoneToIvite(out List<EvbelioContacts> userSelectedContacts)
        {
            userSelectedContacts = null;
            try
            {
                if ((MainList.ItemsSource as List<EvbelioContacts>).Count > 0)
                {
                    userSelectedContacts = (MainList.ItemsSource as List<EvbelioContacts>)
                        .Where(i => i.IsMarkedForNotify).ToList();

                    if (userSelectedContacts.Count > 0)
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        private async void BtnInvite_Clicked(object sender, EventArgs e)
        {
            if (!IsThereAnyoneToIvite(out List<EvbelioContacts> selectedContacts))
            {
                return;
            }
            // Shown modally while sending. The finally block closes it via ShowCompletedAsync
            // after 1000.
            WaitScreenGeneric waitScreen = new WaitScreenGeneric();
            await Navigation.PushModalAsync(waitScreen);
            try
            {
                // Recomputes the same selection from the current ItemsSource.
                selectedContacts = (MainList.ItemsSource as List<EvbelioContacts>)
                    .Where(i => i.IsMarkedForNotify).ToList();
                btnInvite.IsEnabled = false;
                await new ContactsInviteHelper().SendInvitationToContacts(selectedContacts);
                waitScreen.SetEndOfProcessTextMessage("Invitations Sent!");
            }
            catch
            {
                waitScreen.SetEndOfProcessTextMessage("Unable to send invitation(s)");
                waitScreen.SetEndOfProcessIcon("cancel.png");
            }
            finally
            {
                btnInvite.IsEnabled = true;
                // Switches the mode as the toolbar handler does, then reloads the full list,
                // whether or not sending succeeded.
                var currMode = contactsListViewModel.IsModeInvitation;
                contactsListViewModel.IsModeInvitation = !currMode;
                toolbarUpMenu.Text = contactsListViewModel.IsModeInvitation ? "Cancel" : "Invite";
                LoadContactsAndEnableInviteControls();
                waitScreen?.ShowCompletedAsync(1000);
            }
        }

        private void MainList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps are ignored while in invitation mode.
            if (e.Item == null || contactsListViewModel.IsModeInvitation)
            {
                return;
            }
            if ((e.Item as EvbelioContacts).PhoneNumber != null)
            {
                SelectedItems?.Invoke(new List<string> { (e.Item as EvbelioContacts).PhoneNumber });
            }
        }

        private async void LoadContactsAndEnableInviteControls()
        {
            try
            {
                // Load failures are swallowed, and evbelioContacts keeps its previous value. The
                // permission alert therefore shows only when no list has been loaded.
                evbelioContacts = await DependencyService.Get<IContactsLoader>().GetContacts();
            }
            catch { }

            if (evbelioContacts != null)
            {
                try
                {
                    evbelioContacts = await Task.Run(()
                           => evbelioContacts?.Where(i => i.PhoneNumber != null).ToList());
                    MainList.ItemsSource = evbelioContacts;
                    searchContacts.IsEnabled = true;
                    toolbarUpMenu.IsEnabled = true;
                }
                catch { }
            }
            else
            {
                // A null list is taken to mean the contacts permission was refused.
                await Application.Current.MainPage.DisplayAlert(Title, "We need your permission to access Contacts", "OK");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so it cannot leave this page.
            return true;
        }

        protected override void OnAppearing()
        {
            AddPaddingWhenDisplayModal();
            base.OnAppearing();
        }
    }
}
