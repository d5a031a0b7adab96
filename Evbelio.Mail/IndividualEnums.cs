/*
 * Marital status and sex enums, each offering NotDisclosed; member order fixes their numbers.
 */
namespace Evbelio.Mail
{
    public enum IndividualMaritalStatus
    {
        Married,
        Single,
        Divorced,
        NotDisclosed
    }

    public enum IndividualSex
    {
        Neutral,
        Male,
        Female,
        NotDisclosed
    }
}
