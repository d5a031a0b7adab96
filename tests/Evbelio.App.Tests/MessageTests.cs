/*
 * End-to-end mail tests between two phones, Ann and Bob, signed up once by MessageFixture for the
 * whole class. Ann reaches the server through a Proxy whose Refuse predicate lets a test fail
 * chosen requests, so sending, resending and outages can be checked. xUnit builds MessageTests
 * anew for each test, and its constructor restarts both apps and logs them in, so each test starts
 * from the Messages list. The phones, the proxy and its Refuse setting are shared by all tests, so
 * a test that changes Refuse must set it back.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Evbelio.App.Tests
{
    /// <summary>Two phones that mail each other; Ann reaches the server through a way that can fail.</summary>
    public class MessageFixture : AppFixture
    {
        /// <summary>
        /// Only Ann's traffic passes through this proxy; Bob talks to the server directly.
        /// </summary>
        public Proxy Way;
        public string AnnNumber, BobNumber;
        public PhoneProcess Ann, Bob;

        public MessageFixture()
        {
            Way = new Proxy(Server.Url);
            Ann = SignUp("Ann Mail", AnnNumber = NewNumber(), url: Way.Url);
            Bob = SignUp("Bob Mail", BobNumber = NewNumber());
        }

        /// <summary>Both apps started again and logged in: the Messages list.</summary>
        public void Home()
        {
            // The Restart processes replace the stored ones, so later calls reach the running
            // apps.
            Ann = LogIn(Ann, Way.Url);
            Bob = LogIn(Bob, Server.Url);
        }

        static PhoneProcess LogIn(PhoneProcess phone, string url)
        {
            phone = phone.Restart(url);
            phone.Do("choose pickerUser 0");
            phone.Do("type entryPassword Passw0rd!");
            phone.Do("tap btnLogin");
            return phone;
        }

        /// <summary>
        /// Pulls new mail and waits until the expected text is on screen, returning that screen.
        /// </summary>
        public string Refresh(PhoneProcess phone, string expected)
        {
            phone.Do("refresh MessagesListView");
            return phone.Until(expected);
        }

        /// <summary>
        /// The phones go before the proxy, and both go before the base fixture's own resources.
        /// </summary>
        public new void Dispose()
        {
            Ann.Dispose();
            Bob.Dispose();
            Way.Dispose();
            base.Dispose();
        }
    }

    public class MessageTests : IClassFixture<MessageFixture>
    {
        readonly MessageFixture F;

        public MessageTests(MessageFixture fixture)
        {
            F = fixture;
            // Runs before every test, so a page a previous test left open does not carry over.
            F.Home();
        }

        [Fact]
        public void RefreshPullsStoresAndConfirmsToTheSender()
        {
            AppFixture.Send(F.Bob, F.AnnNumber, "Inbox pull", "Body one");
            // Bob's sent copy is marked {Black} while Ann has not yet confirmed it.
            Assert.Contains("{Black} Ann Mail", F.Bob.Do("menu 2"));

            var screen = F.Refresh(F.Ann, "Inbox pull");
            Assert.Contains("{Black} Bob Mail", screen);
            F.Ann.Until("Update completed");

            // The server reports the confirmation: Bob's sent letter is read now
            F.Bob.Do("refresh MessagesListView");
            F.Bob.Until("Update completed");
            // Only Bob's row for this letter is checked, so other letters' marks do not matter.
            Assert.DoesNotContain("{Black}", F.Bob.Screen.Split('\n').First(l => l.Contains("Inbox pull")));
        }

        [Fact]
        public void LetterRollShowsItsLettersAndVerifiedSignatures()
        {
            AppFixture.Send(F.Bob, F.AnnNumber, "Read me", "Signed words");
            F.Refresh(F.Ann, "Read me");

            // Opens the newest row, which is the letter just pulled.
            var roll = F.Ann.Do("row MessagesListView 0");
            Assert.Contains("(LetterRollPage)", roll);
            Assert.Contains("Signed words | {Green}", roll);

            var signatures = F.Ann.Do("tap Signatures");
            Assert.Contains("Bob Mail", signatures);
            Assert.Contains("[checked.png] Letter signature | [checked.png] Letter roll signature", signatures);
        }

        [Fact]
        public void ComposeWithAttachmentAndInviteUnknownNumbers()
        {
            var file = Path.Combine(F.Ann.DataFolder, "report.txt");
            File.WriteAllText(file, "quarterly numbers");
            F.Ann.Do("tap New");
            F.Ann.Do("type entryRecipients " + F.BobNumber + ", 15559990001");
            F.Ann.Do("type entrySubject With file");
            F.Ann.Do("tap btnAttach");
            // The attachment row shows size 17, the character count of the text quarterly numbers.
            Assert.Contains("#0 [file.png] report.txt | 17", F.Ann.Do("file " + file));

            // The unknown number sends the app to the inviter page instead of sending at once.
            Assert.Contains("(CreateMessageInviter)", F.Ann.Do("tap btnSend"));
            Assert.Contains("15559990001", F.Ann.Screen);
            F.Ann.Do("tap btnInvite");
            F.Ann.Until("(MessagesPage)");
            // The invite is an SMS that the server prints rather than sends.
            F.Server.WaitForLine("SMS to 15559990001: Ann Mail invites you");

            Assert.Contains("With file", F.Refresh(F.Bob, "With file"));
            // Bob's row for this letter carries the {DarkOrange} mark that this test pins.
            Assert.Contains("{DarkOrange}", F.Bob.Screen);
        }

        [Fact]
        public void AttachmentsAreSavedOneByOneOrAllInAZip()
        {
            var file = Path.Combine(F.Bob.DataFolder, "photo.txt");
            File.WriteAllText(file, "pixels");
            var large = Path.Combine(F.Bob.DataFolder, "large.txt");
            // A 4,000,000 character file makes the send slow enough to need the 60 second waits
            // below.
            File.WriteAllText(large, new string('x', 4000000));
            F.Bob.Do("tap New");
            F.Bob.Do("type entryRecipients " + F.AnnNumber);
            F.Bob.Do("type entrySubject Files inside");
            F.Bob.Do("tap btnAttach");
            F.Bob.Do("file " + file);
            F.Bob.Do("tap btnAttach");
            F.Bob.Do("file " + large);
            F.Bob.Do("tap btnSend");
            F.Bob.Until("(MessagesPage)", 60);
            F.Ann.Do("refresh MessagesListView");
            F.Ann.Until("Files inside", 60);

            F.Ann.Do("row MessagesListView 0");
            // photo.txt is 6 long, the length of pixels.
            Assert.Contains("#0 [file.png] photo.txt | 6", F.Ann.Do("tap btnGetAttachments"));
            var saved = Path.Combine(F.Ann.DataFolder, "saved");
            // Saving one attachment asks for a folder before writing.
            Assert.Contains("pick a folder", F.Ann.Do("row AttachmentsListView 0"));
            F.Ann.Do("folder " + saved);
            Assert.Equal("pixels", File.ReadAllText(Path.Combine(saved, "photo.txt")));

            F.Ann.Do("tap btnSaveAttachments");
            F.Ann.Do("folder " + saved);
            var zip = Directory.GetFiles(saved, "Attachments*.zip").Single();
            using var archive = ZipFile.OpenRead(zip);
            // The zip holds both attachments whatever their order in it.
            Assert.Equal(new[] { "large.txt", "photo.txt" }, archive.Entries.Select(e => e.Name).OrderBy(n => n));
            // Length is the uncompressed size, so the large file arrived whole.
            Assert.Equal(4000000, archive.GetEntry("large.txt").Length);
        }

        [Fact]
        public void ReplyGoesIntoTheLetterRoll()
        {
            AppFixture.Send(F.Ann, F.BobNumber, "Question", "How are you?");
            F.Refresh(F.Bob, "Question");
            F.Bob.Do("row MessagesListView 0");
            Assert.Contains("\"Re: Question\"", F.Bob.Do("tap btnReply"));
            F.Bob.Do("type editorBody Fine, thanks");
            F.Bob.Do("tap btnSend");

            F.Refresh(F.Ann, "Fine, thanks");
            var roll = F.Ann.Do("row MessagesListView 0");
            // The roll lists Ann's question as #0 and Bob's reply as #1.
            Assert.Contains("#0 Ann Mail", roll);
            Assert.Contains("How are you?", roll);
            Assert.Contains("#1 Bob Mail", roll);
            Assert.Contains("Fine, thanks | {Green}", roll);
        }

        [Fact]
        public void MessageNotAcceptedIsSentAgainOnRefresh()
        {
            string carolNumber = F.NewNumber();
            using var carol = F.SignUp("Carol Mail", carolNumber);
            // Only writes are refused, so Ann's send fails while her other requests still work.
            F.Way.Refuse = path => path.EndsWith("/WriteMessage");
            AppFixture.Send(F.Ann, F.BobNumber + ", " + carolNumber, "Held back", "Later");
            F.Bob.Do("refresh MessagesListView");
            F.Bob.Until("Update completed");
            // Bob sees nothing while the letter is held back on Ann's phone.
            Assert.DoesNotContain("Held back", F.Bob.Screen);

            F.Way.Refuse = path => false;
            // With the proxy open again, Ann's refresh sends the held letter.
            F.Ann.Do("refresh MessagesListView");
            F.Ann.Until("Update completed");

            // Each waiting copy goes to its own recipient only
            foreach (var phone in new[] { F.Bob, carol })
                Assert.Single(F.Refresh(phone, "Held back").Split('\n'), line => line.Contains("Held back"));
        }

        [Fact]
        public void RefreshWithTheServerDownSaysSo()
        {
            // Refusing every path makes the refresh fail to connect at all.
            F.Way.Refuse = path => true;
            try
            {
                F.Ann.Do("refresh MessagesListView");
                F.Ann.Until("Unable to connect to Evbelio server");
            }
            finally
            {
                // The proxy is shared with the other tests, so it must be reopened even if the
                // wait fails.
                F.Way.Refuse = path => false;
            }
        }

        [Fact]
        public void BackgroundJobPullsAndNotifiesWhileTheAppSleeps()
        {
            F.Ann.Do("sleep");
            AppFixture.Send(F.Bob, F.AnnNumber, "While asleep", "Wake up");

            // With the app asleep, the background job pulls the letter and counts one new message.
            Assert.Contains("[notification] Evbelio Messages: New Messages Are Available (1)", F.Ann.Do("job"));
            Assert.Contains("While asleep", F.Ann.Do("resume"));
        }

        [Fact]
        public void RecipientsAreCheckedBeforeSending()
        {
            F.Ann.Do("tap New");
            Assert.Contains("Please specify at least one recipient", F.Ann.Do("tap btnSend"));
            F.Ann.Do("answer Ok");
            F.Ann.Do("type entryRecipients 123");
            // A number that fails the phone format is named in the alert.
            Assert.Contains("Wrong phone format with: 123", F.Ann.Do("tap btnSend"));
            F.Ann.Do("answer Ok");
            Assert.Contains("(MessagesPage)", F.Ann.Do("tap btnCancel"));
        }

        [Fact]
        public void DeletedMessageIsGoneFromTheListAndTheDatabase()
        {
            AppFixture.Send(F.Bob, F.AnnNumber, "Delete me", "Soon gone");
            F.Refresh(F.Ann, "Delete me");
            // Reads the row index from the second character of the trimmed line; a line starting
            // #2 gives '2' - '0' = 2.
            int row = F.Ann.Screen.Split('\n').First(l => l.Contains("Delete me")).Trim()[1] - '0';

            Assert.DoesNotContain("Delete me", F.Ann.Do($"action MessagesListView {row} Delete"));
            // Restarting both apps shows the row is gone from stored data, not just from the
            // on-screen list.
            F.Home();
            Assert.DoesNotContain("Delete me", F.Ann.Screen);
        }
    }
}
