/*
 * Checks that a letter whose body is edited after it was signed still reaches the recipient but is
 * shown as failed. A separate ClientComManager registers Mallory's profile with a server SMS code,
 * looks up Ann's profile, builds and signs a letter, changes its body, encrypts the roll to Ann's
 * public encryption key and writes it to the server. Ann's app then pulls it and must mark both
 * signatures as failed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Evbelio.Mail;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;
using Evbelio.ServiceClient;
using Evbelio.Tests;
using Xunit;

namespace Evbelio.App.Tests
{
    public class ForgedLetterTests : IClassFixture<AppFixture>
    {
        readonly AppFixture F;

        public ForgedLetterTests(AppFixture fixture) => F = fixture;

        [Fact]
        public async Task LetterChangedAfterSigningIsShownAsFailed()
        {
            string annNumber = F.NewNumber();
            using var ann = F.SignUp("Ann Forged", annNumber);

            // Mallory, a client of her own, sends a letter whose body she changed after signing it
            ServerRecipient.ServerIndividual = null;
            var client = new ClientComManager(F.Server.Url);
            Assert.True(await client.InitializeHttpClient());
            var mallory = new Keys(F.NewNumber(), "Mallory");
            ClientSender.ClientIndividual = mallory.Profile;
            await client.NewProfileRequest("", mallory.SigningSk, mallory.CryptSk);
            var code = new ProfileConfirmationCode { ConfirmationCode = new KeyValuePair<string, DateTime?>(F.Server.SmsCode(mallory.Profile.MobilePhoneNumber), DateTime.UtcNow) };
            Assert.True((await client.NewProfileCreate(code, mallory.SigningSk, mallory.CryptSk)).Success);
            // Ann's profile, with her public keys, comes back from the server by phone number.
            var annProfile = (await client.GetProfilesByPhone(new List<string> { annNumber }, mallory.SigningSk, mallory.CryptSk, CancellationToken.None)).ProfiesDateStampled[0].Profile;

            // CreateLetter signs the letter with Mallory's signing key; the body is changed only
            // afterwards.
            var env = new CreateSimpleMessage(mallory.Profile, annProfile, null).CreateLetter("Forged", "As signed", mallory.SigningSk);
            var letter = env.EnclosedLetterRoll.EnclosedLetter[0].InternalLetter;
            letter.Body = "Changed after signing";
            var ste = new SimpleTransportEnvelope
            {
                Sender = mallory.Profile,
                Recipient = annProfile,
                LetterId = letter.LetterIdBase64,
                DateEnvelopeSent = DateTime.UtcNow,
                EnclosedEncryptedLetterRoll = env.EnclosedLetterRoll.GenerateEncryptedLetterRoll(Convert.FromBase64String(mallory.CryptSk), Convert.FromBase64String(annProfile.Ids.PublicEncryptionKeyBase64))
            };
            Assert.True((await client.WriteMessageToServer(ste, mallory.SigningSk, mallory.CryptSk, CancellationToken.None))[0].Success);

            ann.Do("refresh MessagesListView");
            // The edited body is shown but marked {Red}, in contrast to the {Green} of verified
            // letters.
            Assert.Contains("Changed after signing | {Red}", ann.Until("Forged"));
            ann.Do("row MessagesListView 0");
            // Both the letter signature and the roll signature fail, since the roll includes the
            // edited letter.
            Assert.Contains("[cancel.png] Letter signature | [cancel.png] Letter roll signature", ann.Do("tap Signatures"));
        }
    }
}
