/*
 * Certificate version whose constructor replaces the base encryption defaults with the signature
 * constants, running after base initializers.
 */
namespace Evbelio.Mail.Certificates
{
    public class SigningCertificateVersion : EvbelioCertificateVersion
    {
        public SigningCertificateVersion() : base()
        {
            Alogrithm = Constants.SignatureAlgoName;
            Software = Constants.SignatureSoftwareName;
            AlgorithmVersion = Constants.SignatureAlgoVersion;
        }
    }
}
