/*
 * Three strings for the front, back and holder photo of an ID.
 */
namespace Evbelio.Mail.Ids
{
    public class GovernmentId
    {
        public string FrontImage { get; set; }
        public string BackImage { get; set; }
        public string AssociatedPersonPhoto { get; set; }
    }
}
