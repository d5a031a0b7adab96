/*
 * The smallest individual profile, holding phone, email, a self-given name and SimpleIds, tagged
 * with a ProfileType that subclasses set through the protected constructor.
 */
using Newtonsoft.Json;
using Evbelio.Mail.Ids;

namespace Evbelio.Mail
{
    public class BasicIndividualProfile
    {
        /// <summary>
        /// Json.NET writes a private setter only when the property is marked, so this keeps the
        /// type tag on deserialization.
        /// </summary>
        [JsonProperty]
        public ProfileType ProfileType { get; private set; }

        public string MobilePhoneNumber { get; set; }
        public string Email { get; set; }

        public string UnverifiedFullName { get; set; }

        public SimpleIds Ids { get; set; }

        public BasicIndividualProfile()
        {
            ProfileType = ProfileType.Basic;
        }

        [JsonConstructor]
        protected BasicIndividualProfile(ProfileType profileType)
        {
            this.ProfileType = profileType;
        }

        /// <summary>
        /// This is a shallow copy: Ids refers to the same SimpleIds object, and a null source
        /// throws NullReferenceException.
        /// </summary>
        public BasicIndividualProfile(BasicIndividualProfile i)
        {
            MobilePhoneNumber = i.MobilePhoneNumber;
            Email = i.Email;
            UnverifiedFullName = i.UnverifiedFullName;
            Ids = i.Ids;
            ProfileType = i.ProfileType;
        }
    }
}
