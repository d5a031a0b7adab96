/*
 * End-to-end checks of the account flows of the phone app, each driving a PhoneProcess with text
 * commands against the server of the shared AppFixture. Every test signs up with its own numbers
 * from NewNumber, so tests sharing the fixture server do not collide. SMS codes and push lines are
 * read back from the server's output, and the text that Do returns or Screen holds is what every
 * assertion inspects.
 */
using System.IO;
using Xunit;

namespace Evbelio.App.Tests
{
    /// <summary>Sign-up, login, lock-out, profile and password changes, push registration.</summary>
    public class AccountTests : IClassFixture<AppFixture>
    {
        readonly AppFixture F;

        public AccountTests(AppFixture fixture) => F = fixture;

        [Fact]
        public void SignUpSavesTheProfileEncryptedAndOpensMessages()
        {
            using var phone = F.SignUp("Ann Signup", F.NewNumber());

            // A fresh sign-up with no mail lands straight on the empty Messages list.
            Assert.Contains("No Messages Yet", phone.Screen);
            // The profile file on disk must not hold the name in plain text but must hold the
            // encrypted field, so the profile is stored only in encrypted form.
            var saved = File.ReadAllText(Path.Combine(phone.DataFolder, "Documents", "EvbelioProfile.dat"));
            Assert.DoesNotContain("Ann Signup", saved);
            Assert.Contains("EncryptedProfileJsonBase64", saved);
        }

        [Fact]
        public void WrongSmsCodeIsRefusedAndTheNextCodeWorks()
        {
            string number = F.NewNumber();
            using var phone = new PhoneProcess(F.Server.Url);
            phone.Do("type entryName Ann Wrongcode");
            phone.Do("type entryPhone " + number);
            phone.Do("type entryPassword Passw0rd!");
            phone.Do("tap Sign-up");
            string code = F.Server.SmsCode(number);
            // Picks a code that differs from the real one: if the real code were 00000000 the
            // wrong one becomes 11111111, otherwise 00000000.
            phone.Do("type VerifyCodeEntry " + (code == "00000000" ? "11111111" : "00000000"));
            phone.Do("tap btnVerify");
            Assert.Contains("[alert] New Profile: Wrong confirmation code", phone.Screen);
            phone.Do("answer Ok");

            // After the refusal, tapping Sign-up again makes the server issue a new code, and
            // SmsCode reads that latest one.
            phone.Do("tap Sign-up");
            phone.Do("type VerifyCodeEntry " + F.Server.SmsCode(number));
            phone.Do("tap btnVerify");
            phone.Until("(MessagesPage)");
        }

        [Fact]
        public void LoginNeedsAUserAndTheRightPassword()
        {
            // Restart returns a new process on the same data, so the saved profile now shows the
            // login page instead of sign-up.
            var phone = F.SignUp("Ann Login", F.NewNumber()).Restart(F.Server.Url);
            using (phone)
            {
                Assert.Contains("(LoginPage)", phone.Screen);
                phone.Do("type entryPassword Passw0rd!");
                // A password alone is refused until a user is picked from pickerUser.
                Assert.Contains("Please select a user to proceed", phone.Do("tap btnLogin"));
                phone.Do("answer Ok");

                phone.Do("choose pickerUser 0");
                phone.Do("type entryPassword Wr0ngPass!");
                Assert.Contains("Unable to login with provided credentials", phone.Do("tap btnLogin"));
                phone.Do("answer Ok");

                phone.Do("type entryPassword Passw0rd!");
                Assert.Contains("(MessagesPage)", phone.Do("tap btnLogin"));
                // The menu shows the logged-in profile's name.
                Assert.Contains("Ann Login", phone.Do("menu"));
            }
        }

        [Fact]
        public void IdlePhoneLocksAndUnlocksWithThePassword()
        {
            using var phone = F.SignUp("Ann Idle", F.NewNumber()).Restart(F.Server.Url);
            phone.Do("choose pickerUser 0");
            phone.Do("type entryPassword Passw0rd!");
            phone.Do("tap btnLogin");
            // Nine idle units plus a 1.5 wait must not lock while eleven must, so the lock-out
            // threshold lies between those two points.
            phone.Do("idle 9");
            Assert.Contains("(MessagesPage)", phone.Do("wait 1.5"));
            phone.Do("idle 11");
            phone.Until("(LockOutPage)");

            // Back must not leave the lock page without the password.
            Assert.Contains("(LockOutPage)", phone.Do("back"));
            phone.Do("type entryPassword Wr0ngPass!");
            Assert.Contains("Unable to unlock with specified password", phone.Do("tap btnUnlock"));
            phone.Do("answer Ok");
            phone.Do("type entryPassword Passw0rd!");
            Assert.Contains("(MessagesPage)", phone.Do("tap btnUnlock"));
        }

        [Fact]
        public void ProfileChangeWithSmsCodeReachesOtherUsers()
        {
            string annNumber = F.NewNumber(), bobNumber = F.NewNumber();
            using var ann = F.SignUp("Ann Before", annNumber);
            using var bob = F.SignUp("Bob Profile", bobNumber);
            AppFixture.Send(bob, annNumber, "Before the change", "Hello");

            ann.Do("menu 0");
            ann.Do("type entryPassword Passw0rd!");
            ann.Do("type entryPhone " + bobNumber);
            // Taking a number another profile already holds is refused before any SMS is sent.
            Assert.Contains("[alert] Profile Change: A profile with this phone number is already registered", ann.Do("tap Modify"));
            ann.Do("answer Ok");
            // The busy indicator must be gone after the refusal, or the page would stay blocked.
            Assert.DoesNotContain("[busy]", ann.Screen);

            ann.Do("type entryPhone " + annNumber);
            ann.Do("type entryName Ann After");
            ann.Do("tap Modify");
            // The change only takes effect once the SMS code sent to Ann's number is entered.
            ann.Do("type VerifyCodeEntry " + F.Server.SmsCode(annNumber));
            ann.Do("tap btnVerify");
            ann.Until("(MessagesPage)");

            // Bob finds the new profile; Ann kept her keys, so she reads what he sent before and after
            AppFixture.Send(bob, annNumber, "After the change", "Hello");
            // Bob's menu page 2 now lists Ann under her new name.
            Assert.Contains("Ann After", bob.Do("menu 2"));
            ann.Do("refresh MessagesListView");
            ann.Until("After the change");
            Assert.Contains("Before the change", ann.Screen);
            // The {Green} mark is the one rows with verified signatures show in the other tests,
            // so Bob's letters still verify after Ann's change.
            Assert.Contains("{Green}", ann.Screen);
        }

        [Fact]
        public void MainPasswordChangeIsStoredForTheScreenLockFill()
        {
            var phone = F.SignUp("Ann Password", F.NewNumber());
            // Adds a sub user first, so the password change below must also be shared again with
            // it.
            PhoneFeatureTests.AddSubUser(PhoneFeatureTests.OpenSubUsers(phone), "Carl Shared", 2);
            phone.Do("menu");
            phone.Do("tap btnHeaderButton");
            phone.Do("type entryPasswordExisting Passw0rd!");
            phone.Do("type entryPasswordNew N3wPassw0rd!");
            // Keeping the password for the login fill asks for the phone's screen lock.
            Assert.Contains("[phone asks] confirm the screen lock", phone.Do("tap btnSetPassword"));
            // Without the screen lock's confirmation the password is not kept for the fill
            Assert.DoesNotContain("Your password has been changed", phone.Do("cancel"));
            // The second round types N3wPassw0rd! as the existing password, so the cancelled round
            // still changed the password; only the stored copy for the fill was skipped.
            phone.Do("answer Ok");

            phone.Do("menu");
            phone.Do("tap btnHeaderButton");
            phone.Do("type entryPasswordExisting N3wPassw0rd!");
            phone.Do("type entryPasswordNew N3wPassw0rd!");
            phone.Do("tap btnSetPassword");
            // Only after the screen lock is unlocked does the change report success.
            Assert.Contains("Your password has been changed", phone.Do("unlock"));
            phone.Do("answer Ok");

            phone = phone.Restart(F.Server.Url);
            phone.Do("choose pickerUser 0");
            Assert.Contains("[phone asks] confirm the screen lock", phone.Do("focus entryPassword"));
            // Twelve stars match the twelve characters of N3wPassw0rd!, showing the stored
            // password was filled in masked.
            Assert.Contains("\"************\"", phone.Do("unlock"));
            Assert.Contains("(MessagesPage)", phone.Do("tap btnLogin"));

            // The new main password was shared again with the sub user
            phone = phone.Restart(F.Server.Url);
            using (phone)
            {
                phone.Do("choose pickerUser 1");
                // The sub user at index 1 logs in with its own password and never asks for the
                // screen lock.
                Assert.DoesNotContain("confirm the screen lock", phone.Do("focus entryPassword"));
                phone.Do("type entryPassword Temp0rary!");
                Assert.Contains("(ProfileSubUserPage)", phone.Do("tap btnLogin"));
            }
        }

        [Fact]
        public void PushIdIsRegisteredAfterLogin()
        {
            string number = F.NewNumber();
            using var ann = F.SignUp("Ann Push", number);
            using var bob = F.SignUp("Bob Push", F.NewNumber());

            AppFixture.Send(bob, number, "Pushed", "Hello");

            string token = File.ReadAllText(Path.Combine(ann.DataFolder, "firebase_token"));
            // The server prints each push with the number in parentheses; the device token saved
            // by Ann's app must appear on that line.
            Assert.Contains(token, F.Server.WaitForLine($"Push to .* \\({number}\\)").Value);
        }
    }
}
