/*
 * Holds an id and the base64 public signing and encryption keys that MessageUnpack decodes.
 */
namespace Evbelio.Mail
{
    public class SimpleIds
    {
        public string EvbelioNumber { get; set; } 
        public string PublicSigningKeyBase64  { get; set; }
        public string PublicEncryptionKeyBase64 { get; set; }
    }
}
