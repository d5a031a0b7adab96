/*
 * Generates two key pairs and a random ID, puts the public halves into a profile and keeps the
 * private halves as Base64 strings for signing and encryption calls.
 */
using System;
using Evbelio;
using Evbelio.Mail;

namespace Evbelio.Tests
{
    /// <summary>A profile with its private keys, made as the app makes one.</summary>
    public class Keys
    {
        public BasicIndividualProfile Profile;
        public string SigningSk;
        public string CryptSk;

        public Keys(string phone, string name = "Test User")
        {
            Signer.GetKeys(out byte[] signSk, out byte[] signPk);
            // The encryption pair also comes from Signer.GetKeys, in a second call of its own.
            Signer.GetKeys(out byte[] cryptSk, out byte[] cryptPk);
            SigningSk = Convert.ToBase64String(signSk);
            CryptSk = Convert.ToBase64String(cryptSk);
            Profile = new BasicIndividualProfile
            {
                MobilePhoneNumber = phone,
                UnverifiedFullName = name,
                Ids = new SimpleIds
                {
                    EvbelioNumber = Convert.ToBase64String(Seed.RndSeed192()),
                    PublicSigningKeyBase64 = Convert.ToBase64String(signPk),
                    PublicEncryptionKeyBase64 = Convert.ToBase64String(cryptPk)
                }
            };
        }
    }
}
