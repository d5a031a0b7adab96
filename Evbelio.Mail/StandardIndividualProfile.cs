/*
 * A basic profile plus name parts, address, affiliation and contacts; the parameterless
 * constructor tags it Standard.
 */
namespace Evbelio.Mail
{
    public class StandardIndividualProfile : BasicIndividualProfile
    {
        public StandardIndividualProfile() : base(ProfileType.Standard)
        { }

        public StandardIndividualProfile(ProfileType ProfileType) : base(ProfileType)
        { }

        public IndividualName NameParts { get; set; }

        /// <summary>
        /// Marital status and sex default to NotDisclosed when never set.
        /// </summary>
        public IndividualMaritalStatus MaritalStatus { get; set; } = IndividualMaritalStatus.NotDisclosed;

        public IndividualSex Sex { get; set; } = IndividualSex.NotDisclosed;

        public Address IndividualAddress { get; set; }

        public Entity EntityAffiliation { get; set; }

        public ContactPoints ContactInfo { get; set; }
    }
}
