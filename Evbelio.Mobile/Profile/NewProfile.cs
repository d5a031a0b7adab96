/*
 * Creates a fresh private profile with two key pairs and a generated address number, storing every
 * key and the number as Base64.
 */
using System;
using Evbelio.Mail;

namespace Evbelio.Mobile.Profile
{
	public class NewProfile
	{
        /// <summary>
        /// Both pairs come from Signer.GetKeys and are generated independently. The private halves
        /// go into PrivateProfile and the public halves into SimpleIds, next to the Base64 number
        /// from Seed.RndSeed192. Name and phone number are stored exactly as given.
        /// </summary>
        public PrivateProfile GetNewBasicProfile(string UnverfiedName, string PhoneNumber)
        {
            //Create the ED25519 Signing KeyPair
            Signer.GetKeys(out byte[] SigningPrivateKey, out byte[] SigningPublicKey);

            //Create the Encryption KeyPair
            Signer.GetKeys(out byte[] EncryptPrivateKey, out byte[] EncryptPublicKey);

            //Create a Evbelio address
            byte[] EvbelioNumber = Seed.RndSeed192();

            return new PrivateProfile
            {
                Profile = new BasicIndividualProfile
                {
                    MobilePhoneNumber = PhoneNumber,
                    UnverifiedFullName = UnverfiedName,
                    Ids = new SimpleIds
                    {
                        EvbelioNumber = Convert.ToBase64String(EvbelioNumber),
                        PublicEncryptionKeyBase64 = Convert.ToBase64String(EncryptPublicKey),
                        PublicSigningKeyBase64 = Convert.ToBase64String(SigningPublicKey)
                    }
                },
                PrivateEncryptKeyBase64 = Convert.ToBase64String(EncryptPrivateKey),
                PrivateSigningKeyBase64 = Convert.ToBase64String(SigningPrivateKey)
            };
        }
    }
}
