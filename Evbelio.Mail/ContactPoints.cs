/*
 * Optional extra contact channels: a landline number and two social media handles.
 */
namespace Evbelio.Mail
{
    public class ContactPoints
    {
         public string LandlinePhoneNumber { get; set; }   
         public string MainSocialMediaHandle { get; set; }
         public string SecondarySocialMediaHandle { get; set; }
    }
}
