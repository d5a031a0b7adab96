/*
 * Dialog that adds a sub user, or edits an existing one's type and temporary password, under the
 * main user's password. Validation stops at the first failing rule and shows its message in
 * labelError. A new sub user gets a generated profile, a crypt profile sealed with its own
 * password, and shared access to the main password, and is then added to the stored list. An edit
 * overwrites the stored entry found by its crypt key. Either way, the parent's creation or edit
 * action runs before the dialog closes.
 */
using System;
using System.Linq;
using Evbelio.Mobile.Constants;
using Evbelio.Mobile.Profile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateSubUserPage : ContentPage
    {
        CreateSubUsersPage ParentPage { get; set; }
        string MainPassword { get; set; }
        LoadSubUserPrivateProfile SubUser { get; set; }
        bool IsEdit { get; set; }

        public CreateSubUserPage(CreateSubUsersPage parent, string MainPassword, LoadSubUserPrivateProfile profile, bool IsEdit)
        {
            InitializeComponent();
            ParentPage = parent;
            this.MainPassword = MainPassword;
            SubUser = profile;
            this.IsEdit = IsEdit;

            // Enum names are listed in declaration order, so SelectedIndex is cast straight to the
            // enum here and on save. This holds only while the values run 0, 1, 2 and so on in
            // that order.
            foreach (var type in Enum.GetNames(typeof(SubUserPrivateProfileType)))
                pickerType.Items.Add(type);

            if (IsEdit)
            {
                entryName.Text = profile.DisplayNameFromProfile;
                // The name cannot change on edit, which is why the name checks on save are skipped
                // when editing.
                entryName.IsEnabled = false;
                pickerType.SelectedIndex = (int)profile.SubUserType;
            }

            btnCancel.Clicked += async (s, e) => await Navigation.PopModalAsync();
            btnSave.Clicked += BtnSave_Clicked;
        }

        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            string name = entryName.Text ?? "";
            string password = entryPassword.Text ?? "";
            // With nothing picked, the type defaults to Readonly.
            var type = pickerType.SelectedIndex < 0 ? SubUserPrivateProfileType.Readonly : (SubUserPrivateProfileType)pickerType.SelectedIndex;

            if (!IsEdit && !RegEx.UserName.IsUserNameValid(name))
            {
                labelError.Text = RegExConstants.UserNameInvalidDefault;
                return;
            }
            // Names are compared exactly, case included, against the parent's in-memory list.
            if (!IsEdit && ParentPage.SubUsers.Any(s => s.DisplayNameFromProfile == name))
            {
                labelError.Text = CreateSubUserPageStrings.NameNotUnique;
                return;
            }
            // Editing keeps the password unless a new temporary one is given.
            if ((!IsEdit || password.Length > 0) && !RegEx.Password.IsPasswordValid(password))
            {
                labelError.Text = RegExConstants.PasswordInvalidDefault;
                return;
            }

            if (IsEdit)
            {
                // The key is read before any change, so this sub user's saved entry can be found.
                string savedKey = SubUser.SubUserCryptPkFromProfile;
                SubUser.SubUserType = type;
                if (password.Length > 0)
                {
                    SubUserProfileManager.ResetSubUserPassword(MainPassword, password, SubUser);
                }
                var saved = SubUserProfileManager.GetLoadSubProfiles();
                // The saved entry must exist. FindIndex gives -1 otherwise, and the assignment
                // throws ArgumentOutOfRangeException.
                saved[saved.FindIndex(s => s.SubUserCryptPkFromProfile == savedKey)] = SubUser;
                SubUserProfileManager.SaveProfile(saved);
                ParentPage.ProfileEditAction?.Invoke(SubUser);
            }
            else
            {
                var newSubUser = new LoadSubUserPrivateProfile();
                newSubUser.GenerateNewSubUserProfile(name, type);
                // The profile must be generated before the crypt profile and shared access are
                // made from it.
                newSubUser.GenerateCryptProfileJson(password);
                newSubUser.GenerateSharedAccess(MainPassword);
                SubUserProfileManager.AddProfile(newSubUser);
                ParentPage.ProfileCreationAction?.Invoke(newSubUser);
            }
            await Navigation.PopModalAsync();
        }
    }
}
