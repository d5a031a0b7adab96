/*
 * Parts of a person's name as separate strings, including patronymic, prefix and nickname, none of
 * them checked.
 */
namespace Evbelio.Mail
{
    public class IndividualName
    {
        public string FirstName { get; set; }
        public string MiddleInitial { get; set; }
        public string LastName { get; set; }
        public string Patronymic { get; set; }

        public string NamePrefix { get; set; }

        public string Nickname { get; set; }
    }
}
