namespace Evbelio.Mail
{
    public class EntityIds
    {
        public string DateOfOrigination { get; set; }

        /// <summary>
        /// RegionOrState
        /// </summary>
        public string HeadquartersRegionalRegistrationNumber { get; set; }

        /// <summary>
        /// Country
        /// </summary>
        public string HeadquartersCountryRegistrationNumber { get; set; }


        public string HeadquartersVATNumber { get; set; }
        public string UniversalEntityNumber { get; set; }


       /// <summary>
       ///  Assigned or Agreed on by participating Evbelio Postmasters.  Each server in the bucket will have read and write permission to assign Evbelio numbers.
       /// </summary>
        public string EvbelioNumber { get; set; }
    }
}
