/*
 * A standard profile with a mail handle; its implicit constructor tags it Standard.
 */
namespace Evbelio.Mail
{
    public class MailUser : StandardIndividualProfile
    {

        public string MailUserHandle { get; set; }
    }

}
