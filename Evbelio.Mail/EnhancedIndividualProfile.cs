/*
 * A standard profile plus a primary GovernmentId; the parameterless constructor tags it Enhanced,
 * and the other lets subclasses pass their own type.
 */
using Evbelio.Mail.Ids;

namespace Evbelio.Mail
{
    public class EnhancedIndividualProfile : StandardIndividualProfile
    {
        public EnhancedIndividualProfile() : base(ProfileType.Enhanced)
        { }

        public EnhancedIndividualProfile(ProfileType ProfileType) : base(ProfileType)
        { }

        public GovernmentId PrimaryId { get; set; }
    }
}
