/*
 * Three string fields naming an algorithm, its software and version; a plain instance starts with
 * the encryption constants.
 */
namespace Evbelio.Mail.Certificates
{
    public class EvbelioCertificateVersion
    {
        public string Alogrithm { get; set; } = Constants.EncryptionAlgoName;
        public string Software { get; set; } = Constants.EncryptionAlgoVersionName;
        public string AlgorithmVersion { get; set; } = Constants.EncryptionAlgoVersion;
    }
}
