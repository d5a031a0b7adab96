/*
 * Fixed algorithm names, versions and software labels for signing and encryption, read by the
 * certificate version classes to fill their three fields.
 */
namespace Evbelio.Mail.Certificates
{
    public static class Constants
    {
        public static string SignatureAlgoName { get; } = "Ed25519";
        public static string SignatureAlgoVersion { get; } = "1.0.0";
        public static string SignatureSoftwareName { get; } = "EVBELIO";

        public static string EncryptionAlgoName { get; } = "XSalsa20Poly1305";
        public static string EncryptionAlgoVersion { get; } = "1.0.0";
        public static string EncryptionAlgoVersionName { get; } = "EVBELIO";

    }
}
