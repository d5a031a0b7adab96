/*
 * Tests the mail and crypto library offline, with no server: letters are signed into rolls,
 * encrypted between two profiles and opened again, and tampering, wrong keys and helper functions
 * are checked. Alice and Bob are fields, so xUnit's new instance per test gives every test fresh
 * key pairs.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Evbelio.Mail;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;
using Newtonsoft.Json;
using Xunit;

namespace Evbelio.Tests
{
    public class MailTests
    {
        readonly Keys Alice = new Keys("15551230001", "Alice");
        readonly Keys Bob = new Keys("15551230002", "Bob");

        [Fact]
        public void LetterRollSignedEncryptedAndOpenedByRecipient()
        {
            // One recipient and one small attachment; the attachment travels along but only the
            // body is checked below.
            var letter = CreateLetter.GenerateBasicLetter(Alice.Profile, new List<BasicIndividualProfile> { Bob.Profile }, "Hi", "Body text",
                new List<Attachment> { new Attachment { FileName = "a.txt", FileSize = 2, FileInBase64String = "aGk=" } });
            // The roll is signed with Alice's signing key; encryption then combines her private
            // encryption key with Bob's public one, so Bob's private key opens it.
            var roll = CreateMessage.GetLetterRoll(letter, Alice.SigningSk);
            var ste = new SimpleTransportEnvelope
            {
                Sender = Alice.Profile,
                Recipient = Bob.Profile,
                LetterId = letter.InternalLetter.LetterIdBase64,
                EnclosedEncryptedLetterRoll = roll.GenerateEncryptedLetterRoll(Convert.FromBase64String(Alice.CryptSk), Convert.FromBase64String(Bob.Profile.Ids.PublicEncryptionKeyBase64))
            };

            Assert.Equal("Body text", new MessageUnpack().UnpackBodyFromSystemMessageRaw(ste, Bob.CryptSk));
        }

        [Fact]
        public void ReplyExtendsTheRollAndEveryLetterVerifies()
        {
            // A null previous envelope starts a roll; passing the first envelope makes Bob's reply
            // extend the same roll to two letters.
            var env = new CreateSimpleMessage(Alice.Profile, Bob.Profile, null).CreateLetter("Hi", "First", Alice.SigningSk);
            env = new CreateSimpleMessage(Bob.Profile, Alice.Profile, env).CreateLetter("Re: Hi", "Second", Bob.SigningSk);
            var roll = env.EnclosedLetterRoll;

            Assert.Equal(2, roll.EnclosedLetterCount());
            Assert.True(roll.VerifyAllLettersSignatures());
            Assert.True(roll.VerifyAllLetterRollSignatures(-1));
            // The roll signature checked here is Bob's, who signed last, not Alice's.
            Assert.True(roll.VerifyLetterRollSignature(Bob.Profile.Ids.PublicSigningKeyBase64));
            Assert.False(roll.VerifyLetterRollSignature(Alice.Profile.Ids.PublicSigningKeyBase64));
        }

        [Fact]
        public void SystemEnvelopeCarriesItsPackage()
        {
            var code = new ProfileConfirmationCode();
            // GenerateConfirmationCode returns the pair of code and time, so it is assigned for
            // the package to carry it.
            code.ConfirmationCode = code.GenerateConfirmationCode();
            var ste = new DataPackager<ProfileConfirmationCode>(Alice.Profile, Bob.Profile, code).CreateSystemSTE(Alice.SigningSk, Alice.CryptSk);

            // The envelope goes through JSON as it would on the wire; the sender profile comes out
            // alongside the package.
            var opened = new MessageUnpack().UnpackBodyFromSystemMessage<ProfileConfirmationCode>(JsonConvert.SerializeObject(ste), Bob.CryptSk, out BasicIndividualProfile sender);

            Assert.Equal(code.ConfirmationCode.Key, opened.ConfirmationCode.Key);
            Assert.Equal(Alice.Profile.Ids.EvbelioNumber, sender.Ids.EvbelioNumber);
        }

        [Fact]
        public void AlteredLetterRollOrWrongKeyFails()
        {
            var ste = new DataPackager<string>(Alice.Profile, Bob.Profile).CreateSTE("S", "Body", Alice.SigningSk, Alice.CryptSk);

            // Not for this recipient: the tag fails
            Assert.Throws<CryptographicException>(() => new MessageUnpack().UnpackBodyFromSystemMessageRaw(ste, new Keys("15551230003").CryptSk));

            // A letter changed after signing
            var env = new CreateSimpleMessage(Alice.Profile, Bob.Profile, null).CreateLetter("S", "Body", Alice.SigningSk);
            // The body is changed after signing, so that letter's own signature fails, and with it
            // the check over all letters.
            env.EnclosedLetterRoll.EnclosedLetter[0].InternalLetter.Body = "Changed";
            Assert.False(env.EnclosedLetterRoll.EnclosedLetter[0].VerifyLetterSignature());
            Assert.False(env.EnclosedLetterRoll.VerifyAllLettersSignatures());

            // A roll changed after signing: a letter added without signing the roll again
            env = new CreateSimpleMessage(Alice.Profile, Bob.Profile, null).CreateLetter("S", "Body", Alice.SigningSk);
            var extra = new CreateSimpleMessage(Alice.Profile, Bob.Profile, null).CreateLetter("S2", "Other", Alice.SigningSk).EnclosedLetterRoll.EnclosedLetter[0];
            // The inserted letter is validly signed by Alice on its own, so the letter checks
            // still pass while the roll signature no longer covers the letters.
            env.EnclosedLetterRoll.EnclosedLetter.Insert(0, extra);
            Assert.False(env.EnclosedLetterRoll.VerifyAllLetterRollSignatures(Alice.Profile.Ids.PublicSigningKeyBase64));
            Assert.True(env.EnclosedLetterRoll.VerifyAllLettersSignatures(Alice.Profile.Ids.PublicSigningKeyBase64));

            // An envelope whose roll is signed by another key than its sender's
            var forged = new DataPackager<string>(Alice.Profile, Bob.Profile, "x").CreateSystemSTE(Bob.SigningSk, Alice.CryptSk);
            Assert.Equal("", new MessageUnpack().UnpackBodyFromSystemMessageRaw(forged, Bob.CryptSk));
        }

        [Fact]
        public void ProfileHashIsSha512OfItsJson()
        {
            var hash = Alice.Profile.ProfileHash();

            // SHA-512 gives 64 bytes.
            Assert.Equal(64, Convert.FromBase64String(hash).Length);
            // A copy made with the copy constructor hashes the same, so the hash depends on the
            // content only.
            Assert.Equal(hash, new BasicIndividualProfile(Alice.Profile).ProfileHash());
            Assert.NotEqual(hash, Bob.Profile.ProfileHash());
            Assert.Equal(Convert.ToBase64String(SHA512.HashData(Encoding.UTF8.GetBytes(Alice.Profile.ProfileJson()))), hash);
        }

        [Fact]
        public void PhoneNumberChecks()
        {
            // Spaces, plus sign, parentheses and dashes are stripped, leaving only digits.
            Assert.Equal("15551230001", PhoneNumber.GetOnlyNumbers("+1 (555) 123-0001"));
            Assert.True(PhoneNumber.IsPhoneNumberValid("15551230001"));
            // Eleven and thirteen digits pass, while ten digits, fourteen digits or a letter fail.
            Assert.True(PhoneNumber.IsPhoneNumberValid("1555123000123"));
            Assert.False(PhoneNumber.IsPhoneNumberValid("5551230001"));
            Assert.False(PhoneNumber.IsPhoneNumberValid("15551230001234"));
            Assert.False(PhoneNumber.IsPhoneNumberValid("1555123000a"));
        }

        [Fact]
        public void ConfirmationCodeIsEightDigits()
        {
            var code = new ProfileConfirmationCode().GenerateConfirmationCode();

            // Key holds the code and Value its time stamp.
            Assert.Matches("^[0-9]{8}$", code.Key);
            Assert.NotNull(code.Value);
        }

        [Fact]
        public void SharedSecretIsTheSameFromBothSides()
        {
            // Each side combines its own private key with the other's public key; both get the
            // same 32 bytes, and a third party's key gives another secret.
            var ab = SharedSecret.GetSecret(Convert.FromBase64String(Alice.CryptSk), Convert.FromBase64String(Bob.Profile.Ids.PublicEncryptionKeyBase64));
            var ba = SharedSecret.GetSecret(Convert.FromBase64String(Bob.CryptSk), Convert.FromBase64String(Alice.Profile.Ids.PublicEncryptionKeyBase64));
            var other = new Keys("15551230003");
            var ao = SharedSecret.GetSecret(Convert.FromBase64String(Alice.CryptSk), Convert.FromBase64String(other.Profile.Ids.PublicEncryptionKeyBase64));

            Assert.Equal(32, ab.Length);
            Assert.Equal(ab, ba);
            Assert.NotEqual(ab, ao);
        }

        [Fact]
        public void CryptRoundTripAndWrongKey()
        {
            // A random 32-byte key and a 192-bit nonce; the text includes a non-ASCII character so
            // the encoding is round-tripped too.
            var key = KeyGen.GetNonceAny(32);
            var nonce = KeyGen.GetNonce192();
            var secret = Crypt.Encrypt("secret text ü", key, nonce);

            Assert.Equal("secret text ü", Crypt.Decrypt(secret, key, nonce));
            // Changing either the key or the nonce makes decryption throw rather than return wrong
            // text.
            Assert.Throws<CryptographicException>(() => Crypt.Decrypt(secret, KeyGen.GetNonceAny(32), nonce));
            Assert.Throws<CryptographicException>(() => Crypt.Decrypt(secret, key, KeyGen.GetNonce192()));
        }

        [Fact]
        public void KeyFromPasswordIsRepeatable()
        {
            var salt = KeyGen.GetSalt();
            // The same password and salt give the same 32-byte key; changing either one gives
            // another key.
            var key = KeyGen.GetKeyFromPassword("Passw0rd!", salt);

            Assert.Equal(32, key.Length);
            Assert.Equal(key, KeyGen.GetKeyFromPassword("Passw0rd!", salt));
            Assert.NotEqual(key, KeyGen.GetKeyFromPassword("Passw0rd?", salt));
            Assert.NotEqual(key, KeyGen.GetKeyFromPassword("Passw0rd!", KeyGen.GetSalt()));
        }
    }
}
