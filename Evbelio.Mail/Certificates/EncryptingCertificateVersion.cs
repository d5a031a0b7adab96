/*
 * Certificate version whose constructor overwrites the base encryption defaults with the
 * encryption constants.
 */
namespace Evbelio.Mail.Certificates
{
    public class EncryptingCertificateVersion : EvbelioCertificateVersion
    {
        public EncryptingCertificateVersion() : base()
        {
            Alogrithm = Constants.EncryptionAlgoName;
            Software = Constants.EncryptionAlgoVersionName;
            AlgorithmVersion = Constants.EncryptionAlgoVersion;
        }
    }
}
