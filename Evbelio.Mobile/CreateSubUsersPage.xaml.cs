/*
 * A Xamarin.Forms page that lists sub-user profiles and lets the user switch sub-user mode on or
 * off and add, edit or delete profiles. Add, edit and delete first check the main password by
 * trying to load the main profile with the entered text. Add and edit then push CreateSubUserPage
 * modally, passing this page and the password, and set ProfileCreationAction or ProfileEditAction
 * to update SubUsers with the returned profile. The list view is bound to SubUsers, so these
 * updates show in the list. The switch saves IsSubUserMode to settings and enables or disables the
 * list and the Add button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Evbelio.Mobile.FrontFacing;
using Evbelio.Mobile.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreateSubUsersPage : ContentPage
	{

        /// <summary>
        /// Assigned by the Add handler after the modal page is pushed; a null profile adds nothing.
        /// </summary>
        internal Action<Profile.LoadSubUserPrivateProfile> ProfileCreationAction;
        internal Action<Profile.LoadSubUserPrivateProfile> ProfileEditAction;
        internal SubUserCreateViewModel BindSubUsersViewModel { get; set; }
        internal ObservableCollection<Profile.LoadSubUserPrivateProfile> SubUsers { get; set; } = new ObservableCollection<Profile.LoadSubUserPrivateProfile>();

        private ToolbarItem toolbarAdd;
        /// <summary>
        /// When true, isMainPasswordValid skips the profile check; it starts null, so each check
        /// loads the profile.
        /// </summary>
        private bool? isMainPassValid = null;

        public CreateSubUsersPage ()
		{
			InitializeComponent ();

            toolbarAdd = new ToolbarItem
            {
                Text = "Add"
            };

            toolbarAdd.Clicked += async (s, e) =>
            {
                try
                {
                    // Only a false result blocks; the password is then passed to the child page.
                    if(isMainPasswordValid() == false)
                    {
                        await Application.Current.MainPage.DisplayAlert(this.Title, "Please enter a valid password to proceed", "Ok");
                        return;
                    }
                    
                    // A null profile and false are passed here, against the selected profile and
                    // true in OnEdit.
                    await Navigation.PushModalAsync(new CreateSubUserPage(this, entryPassword.Text ?? "", null, false));
                    ProfileCreationAction = (profile) =>
                    {
                        if (profile != null)
                            this.SubUsers.Add(profile);
                    };
                }
                catch
                {
                }
            };
            
            ToolbarItems.Add(toolbarAdd);

            swtEnableSubUsers.Toggled += SwtEnableSubUsers_Toggled;
            BindSubUsersViewModel = new SubUserCreateViewModel();
            BindingContext = BindSubUsersViewModel;
            // SubUsers is filled before the list view is bound to it.
            LoadSubUserList();
            GetSubUserSetting();
            SubUsersListView.HasUnevenRows = true;
            SubUsersListView.SetBinding(ListView.ItemsSourceProperty, new Binding("."));
            SubUsersListView.BindingContext = SubUsers;
            SubUsersListView.ItemsSource = SubUsers;

            // The starting enabled state follows the saved IsSubUserMode read by
            // GetSubUserSetting.
            SubUsersListView.IsEnabled = BindSubUsersViewModel.IsSubUserModeEnabled;
            toolbarAdd.IsEnabled = BindSubUsersViewModel.IsSubUserModeEnabled;

            entryPassword.Focused += EntryPassword_Focused;
		}

        /// <summary>
        /// When biometrics is on in saved settings, focusing the field fills it from the biometric
        /// store; a failed lookup leaves pass null, so the field is set to empty.
        /// </summary>
        private async void EntryPassword_Focused(object sender, FocusEventArgs e)
        {
            if (EvbelioSettings.OpenSettings.MultiUseSettings?.BioMetricsEnabled == true)
            {
                BioMetrics.BiometricsStore pass = null;
                try
                {
                     pass = await DependencyService.Get<BioMetrics.IBioMetrics>().GetPassword();
                }
                catch { }
                entryPassword.Text = pass != null ? pass.Password : "";
                pass = null;
            }
        }

        private void SwtEnableSubUsers_Toggled(object sender, ToggledEventArgs e)
        {
            //Defines whether the user can access the sub users or not
            EvbelioSettings.OpenSettings.MultiUseSettings = EvbelioSettings.OpenSettings.MultiUseSettings ?? new EvbelioSettings.SettingsDef();
            EvbelioSettings.OpenSettings.MultiUseSettings.IsSubUserMode = e.Value;
            EvbelioSettings.SettingsManager.SaveSettings(EvbelioSettings.OpenSettings.MultiUseSettings);


            // The list and Add button follow the view model flag.
            SubUsersListView.IsEnabled = BindSubUsersViewModel.IsSubUserModeEnabled;
            toolbarAdd.IsEnabled = BindSubUsersViewModel.IsSubUserModeEnabled;
        }

        /// <summary>
        /// Unlike Add and Delete, a failed password check returns here without an alert.
        /// </summary>
        public async void OnEdit(object sender, EventArgs e)
        {
            try
            {
                if (isMainPasswordValid() == false)
                    return;

                var selectedProfile = (sender as MenuItem)?.CommandParameter as Evbelio.Mobile.Profile.LoadSubUserPrivateProfile;

                var profilePK = selectedProfile.SubUserCryptPkFromProfile;

                await Navigation.PushModalAsync(new CreateSubUserPage(this, entryPassword.Text ?? "", selectedProfile, true));
                ProfileEditAction = (profile) => {

                    if (profile != null)
                    {
                        var modify = SubUsers.Where(s => s.SubUserCryptPkFromProfile == profilePK).FirstOrDefault();

                        // The edited profile keeps its list position: if the selected item sits at
                        // index 2, it is removed and the returned profile is inserted at 2.
                        var index = SubUsers.IndexOf(selectedProfile);

                        SubUsers.RemoveAt(index);
                        SubUsers.Insert(index, profile);
                    }
                };

            }
            catch
            {

            }
        }

        /// <summary>
        /// The stored profile is deleted by its key before the item leaves the list; any exception,
        /// including a null selection, shows the error alert.
        /// </summary>
        public async void OnDelete(object sender, EventArgs e)
        {
            try
            {
                if (isMainPasswordValid() == false)
                {
                    await Application.Current.MainPage.DisplayAlert(this.Title, "Please enter a valid password to proceed", "Ok");
                    return;
                }

                var selectedProfile = (sender as MenuItem)?.CommandParameter as Evbelio.Mobile.Profile.LoadSubUserPrivateProfile;
                Evbelio.Mobile.Profile.SubUserProfileManager.DeleteProfile(selectedProfile.SubUserCryptPkFromProfile);
                SubUsers.Remove(selectedProfile);


            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Unable to delete selected user", "Ok");

            }
        }

        void LoadSubUserList()
        {
            Evbelio.Mobile.SubUsers.SubUserHelper.LoadSubUserList(SubUsers);
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so the page stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Any exception while loading the main profile with the entered text counts as invalid, so
        /// a wrong password returns false.
        /// </summary>
        bool isMainPasswordValid()
        {
            if (isMainPassValid == true)
                return true;

            try
            {
                Evbelio.Mobile.Profile.ProfileManager.GetProfile(this.entryPassword.Text);
                return true;
            }
            catch
            {
                return false;
            }
        }

        void GetSubUserSetting()
        {
            // Missing settings count as sub-user mode disabled.
            this.BindSubUsersViewModel.IsSubUserModeEnabled = EvbelioSettings.OpenSettings.MultiUseSettings?.IsSubUserMode == true;
        }
    }
}
