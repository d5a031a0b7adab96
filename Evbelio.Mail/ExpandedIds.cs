namespace Evbelio.Mail
{
    public class ExpandedIds
    {
        public string DateOfBirth { get; set; }

        /// <summary>
        /// CityOrTownOrLocation, RegionOrState, Country
        /// </summary>
        public string PlaceOfBirth { get; set; }
        public string CountryOfCitizenship { get; set; }


        public string GovernmentIdFrontPrimary { get; set; }

        public string GovernmentIdBackPrimary { get; set; }

        /// <summary>
        /// International Passport
        /// </summary>
        public string PassportNumber { get; set; }

        /// <summary>
        /// American Social Security Number
        /// </summary>
        public string SocialSecurityNumber { get; set; }
        public string UniversalIndividualNumber { get; set; }

        /// <summary>
        /// Photographic Representation of oneself
        /// </summary>
        public string PhotoFileFrontViewBase64 { get; set; }

        public string PhotoFileSideViewBase64 { get; set; }
        public string PhotoFileAdditionalViewBase64 { get; set; }
    }
}
