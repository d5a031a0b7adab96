/*
 * Drives the app end to end through PhoneProcess: each test signs up a fresh phone on the shared
 * server, sends user commands and asserts on the text screens they return. Contacts come from a
 * text file written into the phone's data folder. Sub users are created, edited and logged into
 * across restarts on the same folder. One theory checks SubUserHelper's permission table directly
 * by setting OpenProfile's static login state, which it restores afterwards.
 */
using System.IO;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.SubUsers;
using Xunit;
using static Evbelio.Mobile.SubUsers.SubUserHelper.ControlFunctionType;

namespace Evbelio.App.Tests
{
    /// <summary>Contacts, sub users, About and the remaining screens.</summary>
    public class PhoneFeatureTests : IClassFixture<AppFixture>
    {
        /// <summary>
        /// One fixture serves the whole test class, so its server and its counter of phone numbers
        /// are shared by every test here.
        /// </summary>
        readonly AppFixture F;

        public PhoneFeatureTests(AppFixture fixture) => F = fixture;

        [Fact]
        public void ContactsAreReadSearchedPickedAndInvited()
        {
            using var phone = F.SignUp("Ann Contacts", F.NewNumber());
            // Written before the Contacts screen is opened so the app reads both entries in file
            // order: Carol becomes row 0 and Dan row 1.
            File.WriteAllLines(Path.Combine(phone.DataFolder, "contacts.txt"), new[] { "Carol White;15557770011", "Dan Brown;15557770012" });

            phone.Do("menu 3");
            // Cancelling the first system prompt makes the app show its own explanation; the
            // system asks again only when the page is reopened, and allowing it lists the
            // contacts.
            Assert.Contains("We need your permission to access Contacts", phone.Do("cancel"));
            phone.Do("answer OK");
            phone.Do("menu 1");
            Assert.Contains("[phone asks] permission android.permission.READ_CONTACTS", phone.Do("menu 3"));
            Assert.Contains("#1 Dan Brown | 15557770012", phone.Do("allow"));
            // A lowercase search still finds Carol, and Dan is filtered out.
            var found = phone.Do("type searchContacts carol");
            Assert.Contains("#0 Carol White | 15557770011", found);
            Assert.DoesNotContain("Dan Brown", found);

            // Clearing the search restores the full list, so row 1 below is Dan again.
            phone.Do("type searchContacts ");
            phone.Do("tap Invite");
            phone.Do("toggle MainList 1");
            Assert.Contains("Invitations Sent!", phone.Do("tap btnInvite"));
            // The invitation goes out as an SMS from the server, so the server's output is awaited
            // rather than the phone's screen.
            F.Server.WaitForLine("SMS to 15557770012: Ann Contacts invites you");
            phone.Until("(ContactsListPage)");

            // Dan, invited just now, is left out of the next invitation and back in the list after it
            Assert.DoesNotContain("Dan Brown", phone.Do("tap Invite"));
            Assert.Contains("#1 Dan Brown", phone.Do("tap Cancel"));

            phone.Do("menu 1");
            phone.Do("tap New");
            phone.Do("tap btnContacts");
            // Picking row 0 in the contacts chooser fills the recipients with Carol's number.
            Assert.Contains("[entry entryRecipients] \"15557770011\"", phone.Do("row MainList 0"));
        }

        /// <summary>
        /// Fills the add form; type is the picker index, where the assertions below show 0 as
        /// Readonly and 1 as Modify. Every sub user gets the same temporary password, which the
        /// delegate login test relies on.
        /// </summary>
        internal static void AddSubUser(PhoneProcess phone, string name, int type)
        {
            phone.Do("tap Add");
            phone.Do("type entryName " + name);
            phone.Do("choose pickerType " + type);
            phone.Do("type entryPassword Temp0rary!");
            phone.Do("tap btnSave");
        }

        /// <summary>
        /// Turns sub users on and unlocks them with the default sign-up password from
        /// AppFixture.SignUp; the same phone is returned so calls can be chained.
        /// </summary>
        internal static PhoneProcess OpenSubUsers(PhoneProcess phone)
        {
            phone.Do("menu 4");
            phone.Do("toggle swtEnableSubUsers");
            phone.Do("type entryPassword Passw0rd!");
            return phone;
        }

        [Fact]
        public void SubUsersAreAddedEditedAndDeleted()
        {
            using var phone = OpenSubUsers(F.SignUp("Ann Admin", F.NewNumber()));

            AddSubUser(phone, "Carl Helper", 2);
            AddSubUser(phone, "Dora Reader", 0);
            Assert.Contains("#1 Dora Reader | Readonly", phone.Screen);

            // The same name again is refused whatever the type, and the form stays open until it
            // is cancelled.
            AddSubUser(phone, "Carl Helper", 1);
            Assert.Contains("Name already exists", phone.Screen);
            phone.Do("tap btnCancel");

            phone.Do("action SubUsersListView 0 Edit");
            phone.Do("choose pickerType 1");
            Assert.Contains("#0 Carl Helper | Modify", phone.Do("tap btnSave"));

            // Dora is row 1, as asserted after she was added; deleting her must leave Carl.
            var screen = phone.Do("action SubUsersListView 1 Delete");
            Assert.DoesNotContain("Dora Reader", screen);
            Assert.Contains("Carl Helper", screen);
        }

        [Fact]
        public void SubUserLogsInByDelegateAndChangesOwnPassword()
        {
            // Not in a using: Restart replaces the process while keeping its data folder, and only
            // the last instance is disposed, which deletes that folder.
            var phone = OpenSubUsers(F.SignUp("Ann Delegate", F.NewNumber()));
            AddSubUser(phone, "Carl Helper", 2);

            phone = phone.Restart(F.Server.Url);
            // Entry 1 of the user picker is the sub user added above. With the temporary password,
            // login lands on the own-profile page, and back does not leave it until the password
            // is changed.
            phone.Do("choose pickerUser 1");
            phone.Do("type entryPassword Temp0rary!");
            Assert.Contains("(ProfileSubUserPage)", phone.Do("tap btnLogin"));
            Assert.Contains("(ProfileSubUserPage)", phone.Do("back"));
            phone.Do("type entryPasswordCurrent Temp0rary!");
            phone.Do("type entryPasswordNew Carl1Pass!");
            Assert.Contains("(MessagesPage)", phone.Do("tap btnSave"));
            var menu = phone.Do("menu");
            Assert.Contains("Carl Helper", menu);
            Assert.Contains("Sub Profile", menu);
            // A delegate's menu shows the sub user's name and the sub profile and hides the
            // contacts entry.
            Assert.DoesNotContain("My Contacts", menu);

            phone.Do("menu 0");
            phone.Do("type entryPasswordCurrent Wr0ngPass!");
            phone.Do("type entryPasswordNew Carl2Pass!");
            Assert.Contains("Unable to authenticate. Re-enter your password", phone.Do("tap btnSave"));
            phone.Do("answer Ok");
            // Only the current password is retyped: the new-password entry still holds the second
            // password from the failed attempt, so that one is set, as the final login shows.
            phone.Do("type entryPasswordCurrent Carl1Pass!");
            Assert.Contains("Your password has been changed", phone.Do("tap btnSave"));
            phone.Do("answer Ok");

            phone = phone.Restart(F.Server.Url);
            using (phone)
            {
                phone.Do("choose pickerUser 1");
                phone.Do("type entryPassword Carl2Pass!");
                Assert.Contains("(MessagesPage)", phone.Do("tap btnLogin"));
            }
        }

        [Theory]
        [InlineData(SubUserPrivateProfileType.Readonly, new[] { ViewOnly })]
        [InlineData(SubUserPrivateProfileType.Send, new[] { ViewOnly, CanSend })]
        [InlineData(SubUserPrivateProfileType.Modify, new[] { ViewOnly, CanSend, CanEdit })]
        public void EachSubUserTypeMayDoItsShareOnly(SubUserPrivateProfileType type, SubUserHelper.ControlFunctionType[] allowed)
        {
            // These are static, so they are set here for SubUserHelper to read and restored in
            // finally for the tests that follow.
            OpenProfile.IsSubUserDelegateLogin = true;
            OpenProfile.SubUserInfo = new LoadSubUserPrivateProfile { SubUserType = type };
            try
            {
                // Every enum value is checked: those in allowed must be enabled and any other,
                // such as CanEdit for Send, must not be.
                foreach (SubUserHelper.ControlFunctionType function in System.Enum.GetValues(typeof(SubUserHelper.ControlFunctionType)))
                    Assert.Equal(System.Array.IndexOf(allowed, function) >= 0, SubUserHelper.ShouldBeEnabled(function));

                // Without a delegate login the owner may use every function, Admin and CanDelete
                // included.
                OpenProfile.IsSubUserDelegateLogin = false;
                Assert.True(SubUserHelper.ShouldBeEnabled(Admin) && SubUserHelper.ShouldBeEnabled(CanDelete));
            }
            finally
            {
                OpenProfile.IsSubUserDelegateLogin = false;
                OpenProfile.SubUserInfo = null;
            }
        }

        [Fact]
        public void AboutShowsTheServerPageAndTheAcknowledgements()
        {
            using var phone = F.SignUp("Ann About", F.NewNumber());
            phone.Do("menu 5");
            // The About text arrives from the server, so the test waits for it instead of reading
            // the first screen.
            phone.Until("This is the Evbelio mail service");

            var screen = phone.Do("tap Acknowledgements");
            Assert.Contains("Xamarin.Forms", screen);
            // While the acknowledgements are shown, their own toolbar item is disabled.
            Assert.Contains("[toolbar] Acknowledgements (disabled)", screen);
        }

        [Fact]
        public void RemainingScreensOpenByName()
        {
            using var phone = F.SignUp("Ann Screens", F.NewNumber());

            phone.Do("open ConfirmClientByCCPage");
            phone.Until("[web ConfirmClientByCCView] Confirm");
            // js hands the web view a callback as its script would; the alert it raises must be
            // answered before the next screen.
            Assert.Contains("[alert] Alert: Callback from javascript: confirmed", phone.Do("js confirmed"));
            phone.Do("answer OK");

            Assert.Contains("Alice Blue", phone.Do("open TestListBinding"));
            Assert.Contains("Click Me!", phone.Do("open TestContentPage"));
        }
    }
}
