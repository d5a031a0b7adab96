/*
 * Exercises ClientComManager against a running server process. ServerFixture starts that server,
 * builds one client for the test class and creates registered profiles through the two-step
 * request and SMS-code sign-up. As sets the static ClientSender.ClientIndividual, so a test calls
 * it whenever the acting party changes, before that party's requests. The tests cover sign-up,
 * lookup by phone, writing, peeking, reading and confirming messages, profile changes and
 * re-keying, invitations, push IDs and the refusal of unknown or mismatched senders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evbelio.Mail;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;
using Evbelio.ServiceClient;
using Xunit;

namespace Evbelio.Tests
{
    public class ServerFixture : IDisposable
    {
        public ServerProcess Server = new ServerProcess();
        public ClientComManager Client;
        int NextPhone = 1000;

        public ServerFixture()
        {
            // ServerIndividual is static, so it is cleared before the client is set up against
            // this fixture's server.
            ServerRecipient.ServerIndividual = null;
            Client = new ClientComManager(Server.Url);
            // A constructor cannot await, so initialization blocks here and must succeed before
            // any test runs.
            Assert.True(Client.InitializeHttpClient().Result);
        }

        /// <summary>
        /// The counter belongs to the fixture; its first call gives the prefix followed by 1001.
        /// </summary>
        public string NewPhone() => "1555000" + Interlocked.Increment(ref NextPhone);

        /// <summary>A new profile, registered with the SMS code as the app does it.</summary>
        public async Task<Keys> SignUp(string phone = null)
        {
            // The new profile becomes the current sender before its requests are made and stays so
            // after SignUp returns.
            var keys = As(new Keys(phone ?? NewPhone()));
            // First the request, which makes the server send a code, then the create call with
            // that code.
            Assert.True((await Client.NewProfileRequest("", keys.SigningSk, keys.CryptSk)).Success);
            Assert.True((await Client.NewProfileCreate(Code(Server.SmsCode(keys.Profile.MobilePhoneNumber)), keys.SigningSk, keys.CryptSk)).Success);
            return keys;
        }

        public static Keys As(Keys keys)
        {
            ClientSender.ClientIndividual = keys.Profile;
            return keys;
        }

        /// <summary>
        /// Pairs a code with the current UTC time, the form the client sends.
        /// </summary>
        public static ProfileConfirmationCode Code(string code) =>
            new ProfileConfirmationCode { ConfirmationCode = new KeyValuePair<string, DateTime?>(code, DateTime.UtcNow) };

        public void Dispose() => Server.Dispose();
    }

    public class ClientComManagerTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture F;
        readonly ClientComManager Client;
        readonly CancellationToken None = CancellationToken.None;

        public ClientComManagerTests(ServerFixture fixture)
        {
            F = fixture;
            Client = fixture.Client;
        }

        [Fact]
        public async Task SignUpNeedsTheSmsCode()
        {
            var keys = ServerFixture.As(new Keys(F.NewPhone()));
            Assert.True((await Client.NewProfileRequest("", keys.SigningSk, keys.CryptSk)).Success);
            var code = F.Server.SmsCode(keys.Profile.MobilePhoneNumber);

            // The real code is known only at run time, so one of two fixed codes is picked that
            // surely differs from it.
            var wrong = await Client.NewProfileCreate(ServerFixture.Code(code == "00000000" ? "11111111" : "00000000"), keys.SigningSk, keys.CryptSk);
            Assert.False(wrong.Success);
            Assert.NotNull(wrong.ErrorMessage);

            var created = await Client.NewProfileCreate(ServerFixture.Code(code), keys.SigningSk, keys.CryptSk);
            Assert.True(created.Success);
            Assert.Contains(keys.Profile.Ids.EvbelioNumber, created.ProfileJson);

            // The phone is taken now, and a bad number is refused
            var again = ServerFixture.As(new Keys(keys.Profile.MobilePhoneNumber));
            Assert.False((await Client.NewProfileRequest("", again.SigningSk, again.CryptSk)).Success);
            var bad = ServerFixture.As(new Keys("12345"));
            Assert.False((await Client.NewProfileRequest("", bad.SigningSk, bad.CryptSk)).Success);
        }

        [Fact]
        public async Task ProfilesAreFoundByPhone()
        {
            var bob = await F.SignUp();
            var alice = await F.SignUp();

            // The unregistered second number yields no entry, so exactly one profile comes back.
            var found = await Client.GetProfilesByPhone(new List<string> { bob.Profile.MobilePhoneNumber, "15559999999" }, alice.SigningSk, alice.CryptSk, None);

            Assert.True(found.Success);
            var profile = Assert.Single(found.ProfiesDateStampled).Profile;
            Assert.Equal(bob.Profile.Ids.PublicEncryptionKeyBase64, profile.Ids.PublicEncryptionKeyBase64);
        }

        /// <summary>
        /// Fresh profiles on every call keep mailboxes apart between tests. Alice signs up last, so
        /// she is the current sender when the envelope is written.
        /// </summary>
        async Task<(Keys alice, Keys bob, string letterId)> Send(string body)
        {
            var bob = await F.SignUp();
            var alice = await F.SignUp();
            var ste = new DataPackager<string>(alice.Profile, bob.Profile).CreateSTE("Subject", body, alice.SigningSk, alice.CryptSk);
            var written = Assert.Single(await Client.WriteMessageToServer(ste, alice.SigningSk, alice.CryptSk, None));
            Assert.True(written.Success);
            // The server reports the ID it stored, which must match the envelope's letter ID.
            Assert.Equal(ste.LetterId, written.MessageId);
            Assert.NotNull(written.DatetimeMessageAccepted);
            return (alice, bob, ste.LetterId);
        }

        [Fact]
        public async Task WrittenMessageIsPeekedByTheRecipientOnly()
        {
            var (alice, bob, letterId) = await Send("Hello Bob");

            ServerFixture.As(bob);
            var peeked = Assert.Single(await Client.PeekMessages(bob.Profile.Ids.EvbelioNumber, bob.SigningSk, bob.CryptSk, None));
            Assert.Equal(letterId, peeked.LetterId);
            Assert.Equal(alice.Profile.Ids.EvbelioNumber, peeked.Sender);
            Assert.True(peeked.LetterSize > 0);

            ServerFixture.As(alice);
            // Alice's own box is empty, and asking for Bob's number with her keys shows nothing
            // either: only the owner sees a mailbox.
            Assert.Empty(await Client.PeekMessages(alice.Profile.Ids.EvbelioNumber, alice.SigningSk, alice.CryptSk, None));
            Assert.Empty(await Client.PeekMessages(bob.Profile.Ids.EvbelioNumber, alice.SigningSk, alice.CryptSk, None));
        }

        [Fact]
        public async Task ReadMessageOpensAndVerifiesForTheRecipient()
        {
            var (alice, bob, letterId) = await Send("Hello Bob");

            ServerFixture.As(bob);
            var envelope = Assert.Single(await Client.ReadMessagesFromServer(new List<string> { letterId }, bob.SigningSk, bob.CryptSk, None));

            // Bob decrypts with his own encryption key, and the body must come back unchanged.
            Assert.Equal("Hello Bob", new MessageUnpack().UnpackBodyFromSystemMessageRaw(envelope, bob.CryptSk));
            Assert.NotNull(envelope.DateEnvelopeAcceptedForRelayByServer);
        }

        [Fact]
        public async Task ConfirmedMessageIsReportedToTheSenderOnce()
        {
            var (alice, bob, letterId) = await Send("Hello Bob");

            ServerFixture.As(alice);
            // Before Bob confirms there is no receipt for Alice.
            Assert.Empty(await Client.CheckIfMessageReceived(alice.Profile.Ids.EvbelioNumber, alice.SigningSk, alice.CryptSk, None));

            ServerFixture.As(bob);
            Assert.True(Assert.Single(await Client.ConfirmReceivedMessage(new List<string> { letterId }, bob.SigningSk, bob.CryptSk, None)).Success);
            // Confirming removes the letter from Bob's pending list.
            Assert.Empty(await Client.PeekMessages(bob.Profile.Ids.EvbelioNumber, bob.SigningSk, bob.CryptSk, None));

            ServerFixture.As(alice);
            Assert.Equal(letterId, Assert.Single(await Client.CheckIfMessageReceived(alice.Profile.Ids.EvbelioNumber, alice.SigningSk, alice.CryptSk, None)).MessageId);
            // The receipt is reported once; a second check finds nothing.
            Assert.Empty(await Client.CheckIfMessageReceived(alice.Profile.Ids.EvbelioNumber, alice.SigningSk, alice.CryptSk, None));
        }

        [Fact]
        public async Task AlteredProfileReplacesTheOldOneAfterTheCode()
        {
            var keys = await F.SignUp();
            // A copy with a new name and a new phone; the code for the change goes to the new
            // number.
            var altered = new BasicIndividualProfile(keys.Profile) { UnverifiedFullName = "New Name", MobilePhoneNumber = F.NewPhone() };

            Assert.True((await Client.AlterProfileRequest(altered, keys.SigningSk, keys.CryptSk, None)).Success);
            var code = F.Server.SmsCode(altered.MobilePhoneNumber);
            // A prefixed code is refused, and the real code is still accepted after that.
            Assert.False((await Client.AlterProfileCreate(ServerFixture.Code("x" + code), keys.SigningSk, keys.CryptSk)).Success);
            Assert.True((await Client.AlterProfileCreate(ServerFixture.Code(code), keys.SigningSk, keys.CryptSk)).Success);

            var found = await Client.GetProfilesByPhone(new List<string> { altered.MobilePhoneNumber, keys.Profile.MobilePhoneNumber }, keys.SigningSk, keys.CryptSk, None);
            // Both numbers are asked for but one profile returns, with the new name, so the old
            // number no longer finds it.
            Assert.Equal("New Name", Assert.Single(found.ProfiesDateStampled).Profile.UnverifiedFullName);
        }

        [Fact]
        public async Task ReKeyedProfileSignsWithTheNewKeysOnly()
        {
            var old = await F.SignUp();
            // New keys for the same phone and the same Evbelio number, so the server sees the same
            // profile with other keys.
            var renewed = new Keys(old.Profile.MobilePhoneNumber);
            renewed.Profile.Ids.EvbelioNumber = old.Profile.Ids.EvbelioNumber;

            // Both the request and the code step are still signed with the old keys.
            Assert.True((await Client.ReKeyProfileRequest(renewed.Profile, old.SigningSk, old.CryptSk, None)).Success);
            Assert.True((await Client.ReKeyProfile(ServerFixture.Code(F.Server.SmsCode(old.Profile.MobilePhoneNumber)), old.SigningSk, old.CryptSk, None)).Success);

            // After re-keying, even an empty lookup signed with the old keys fails.
            Assert.False((await Client.GetProfilesByPhone(new List<string>(), old.SigningSk, old.CryptSk, None)).Success);
            ServerFixture.As(renewed);
            var found = await Client.GetProfilesByPhone(new List<string> { old.Profile.MobilePhoneNumber }, renewed.SigningSk, renewed.CryptSk, None);
            // The profile found now carries the new public signing key.
            Assert.Equal(renewed.Profile.Ids.PublicSigningKeyBase64, Assert.Single(found.ProfiesDateStampled).Profile.Ids.PublicSigningKeyBase64);
        }

        [Fact]
        public async Task InvitationsGoToValidNumbers()
        {
            var keys = await F.SignUp();
            var contacts = new List<ContactsInviteMessage>
            {
                new ContactsInviteMessage { CompoundName = "Carol", NormalizedPhoneNumber = "15557770001", Message = "Join me" },
                new ContactsInviteMessage { CompoundName = "Dan", NormalizedPhoneNumber = "123", Message = "Join me" }
            };

            // Results come in the order of the contacts: the valid number succeeds and the
            // three-digit one is reported back as failed.
            var results = await Client.ContactsInvite(contacts, keys.SigningSk, keys.CryptSk, None);

            Assert.True(results[0].Success);
            Assert.False(results[1].Success);
            Assert.Equal("123", results[1].UnsuccessfulResult.NormalizedPhoneNumber);
            // The SMS is awaited in the server's output, and the matched line must include the
            // message text.
            Assert.Contains("Join me", F.Server.WaitForLine("SMS to 15557770001: .*").Value);
        }

        [Fact]
        public async Task PushIdIsKeptOnlyWhenItsSignatureVerifies()
        {
            var keys = await F.SignUp();
            // The signature is over the SHA-512 hash of the ID, made with the profile's private
            // signing key and checked against NotificationIdPk.
            var hash = SHA512.HashData(Encoding.UTF8.GetBytes("push-id-1"));
            var digest = new PushNotifyDigest
            {
                NotificationId = "push-id-1",
                NotificationIdHash = Convert.ToBase64String(hash),
                NotificationIdHashSignature = Signer.Sign(hash, Convert.FromBase64String(keys.SigningSk)),
                NotificationIdPk = keys.Profile.Ids.PublicSigningKeyBase64
            };
            Assert.True((await Client.UpdatePushNotify(digest, keys.SigningSk, keys.CryptSk, None)).Success);

            // Only the signature changes, now from an unrelated key, so it no longer matches
            // NotificationIdPk and the update is refused.
            digest.NotificationIdHashSignature = Signer.Sign(hash, Convert.FromBase64String(new Keys("15550000000").SigningSk));
            Assert.False((await Client.UpdatePushNotify(digest, keys.SigningSk, keys.CryptSk, None)).Success);
        }

        [Fact]
        public async Task UnregisteredSenderIsRefused()
        {
            var bob = await F.SignUp();
            // Has keys and is the current sender but never registered, so the lookup and the write
            // come back unsuccessful instead of throwing.
            var stranger = ServerFixture.As(new Keys(F.NewPhone()));

            Assert.False((await Client.GetProfilesByPhone(new List<string> { bob.Profile.MobilePhoneNumber }, stranger.SigningSk, stranger.CryptSk, None)).Success);
            var ste = new DataPackager<string>(stranger.Profile, bob.Profile).CreateSTE("S", "B", stranger.SigningSk, stranger.CryptSk);
            Assert.False(Assert.Single(await Client.WriteMessageToServer(ste, stranger.SigningSk, stranger.CryptSk, None)).Success);

            // Signed with keys that are not the profile's: the server does not open it
            var impostor = new Keys(F.NewPhone());
            // Unlike the stranger's calls, this failure surfaces as an HTTP exception, not as a
            // result with Success false.
            await Assert.ThrowsAsync<HttpRequestException>(() => Client.GetProfilesByPhone(new List<string>(), impostor.SigningSk, impostor.CryptSk, None));
        }
    }
}
