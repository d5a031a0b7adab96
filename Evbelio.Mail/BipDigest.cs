/*
 * Pairs a profile type with hash and signature strings for a profile.
 */
namespace Evbelio.Mail
{
    public class BipDigest
    {
        public ProfileType DigestProfileType { get; set; }
        public string ProfileHash { get; set; }

        public string ProfileSignature { get; set; }
    }
}
