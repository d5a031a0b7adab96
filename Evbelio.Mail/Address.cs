/*
 * Plain postal address data with street lines, region or state lines, a postal code and a country
 * code; no value is checked or formatted here.
 */
namespace Evbelio.Mail
{
    public class Address
    {
        public string StreetName { get; set; }
        public string StreetNameLine1 { get; set; }
        public string StreetNameLine2 { get; set; }

        public string RegionOrState { get; set; }
        public string RegionOrSateLine1 { get; set; }
      
        public string PostalCode { get; set; }

        // according to ISO 3166-1-Alpha-2
        public string CountryTwoLetterCode { get; set; }
    }
}
