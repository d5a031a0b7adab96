/*
 * An enhanced profile with a secondary government id; its parameterless constructor passes
 * ProfileType.Enhanced, the same tag as its parent.
 */
using Evbelio.Mail.Ids;

namespace Evbelio.Mail
{
    public class MaxIndividualProfile : EnhancedIndividualProfile
    {
        public MaxIndividualProfile() : base(ProfileType.Enhanced)
        { }

        public MaxIndividualProfile(ProfileType ProfileType) : base(ProfileType)
        { }


        public GovernmentId SecondaryId { get; set; }
    }
}
