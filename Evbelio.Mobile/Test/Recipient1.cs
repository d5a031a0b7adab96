/*
 * Defines two fixed test identities, a recipient and a sender, as standard individual profiles
 * extended with private signing and encryption key strings. Each constructor fills in its own
 * public keys, a Evbelio number, name parts and a partial address. The sender also sets a mobile
 * number and an unverified full name.
 */
using Evbelio.Mail;

namespace Evbelio.Mobile.Test
{
    public class Recipient1 : ExtendedIndividual
    {
        public Recipient1() : base()
        {
            PrivateSigningKeyBase64 = "<RECIPIENT1_PRIVATE_SIGNING_KEY_BASE64>";
            PrivateEncryptKeyBase64 = "<RECIPIENT1_PRIVATE_ENCRYPT_KEY_BASE64>";
            // Ids is replaced with a new SimpleIds before its members are set, so anything the
            // base constructor put there is discarded.
            Ids = new SimpleIds();
            Ids.PublicSigningKeyBase64 = "AxVyaY+8YixMgerMWFSpUs/R4XDCAlHNihHRMpH4oMg=";
            Ids.PublicEncryptionKeyBase64 = "ypKfIbKD5mZBtdBrGmfGzbO0jkNW+OQpOLJnW4Jd/Bc=";
            Ids.EvbelioNumber = "OFmN1UEhpSGDbrV1DWwlH4D/0yDJmXzE";
            NameParts = new IndividualName();
            NameParts.FirstName = "Recipient";
            NameParts.LastName = "One";
            // Only street, postal code and region are set; other Address members keep their
            // defaults.
            IndividualAddress = new Address
            {
                StreetName = "100 Big St",
                PostalCode = "90210",
                RegionOrState = "California"
            };
        }
    }

    /// <summary>
    /// Built the same way as Recipient1, with a phone number and an unverified full name added.
    /// </summary>
    public class Sender1 : ExtendedIndividual
    {
        public Sender1() : base()
        {
            PrivateSigningKeyBase64 = "<SENDER1_PRIVATE_SIGNING_KEY_BASE64>";
            PrivateEncryptKeyBase64 = "<SENDER1_PRIVATE_ENCRYPT_KEY_BASE64>";
            Ids = new SimpleIds();
            Ids.PublicSigningKeyBase64 = "eet2dUYaPpEuEsRXF5m8MNLXASwTsC/49rmhAv5/eu8=";
            Ids.PublicEncryptionKeyBase64 = "YxFH61h20qOp4mchd19fBGCIesJFkfJ4b7EACnwEKxg=";
            Ids.EvbelioNumber = "AJVwKiyke2OZEGNXprVKtNlOWd7c9t4v";
            MobilePhoneNumber = "5555550100";
            UnverifiedFullName = "Sender One";
            NameParts = new IndividualName();
            NameParts.FirstName = "Sender";
            NameParts.LastName = "One";
            IndividualAddress = new Address
            {
                StreetName = "100 Main St",
                PostalCode = "12345",
                RegionOrState = "Illinois"
            };
        }
    }

    /// <summary>
    /// Adds the two private key strings to the standard profile; their public counterparts are kept
    /// in Ids.
    /// </summary>
    public class ExtendedIndividual : StandardIndividualProfile
    {
        public string PrivateSigningKeyBase64 { get; set; }
        public string PrivateEncryptKeyBase64 { get; set; }
    }
}
