/*
 * String constants naming a table and its fields, including phone, confirmation code, IP address
 * and access count. Being const, their values are compiled into callers' assemblies, so changing
 * one requires rebuilding every caller or stale names stay in use.
 */
namespace Evbelio.Mail.Transport
{
    public static class TransportDBQuarantineProfileConstants
    {
        public const string ProfileTableName = "EvbelioQ";
        public const string ProfileEvbelioIdFieldName = "EvbelioID";
        public const string ProfileEvbelioSignPKFieldName = "EvbelioSignPK";
        public const string ProfileEvbelioCryptPKFieldName = "EvbelioCryptPK";
        public const string ProfileUnverifiedNameFieldName = "UnverifiedName";
        public const string ProfilePhoneNumberFieldName = "PhoneNumber";
        public const string ProfileLastServerCommunicationFieldName = "LastServerCommunication";
        public const string ProfileProfileHashFieldName = "ProfileHash";
        public const string ProfilePhoneConfirmationCodeFieldName = "PhoneConfirmationCode";
        public const string ProfileIPAddressFieldName = "IPAddress";
        public const string ProfileAccessCountFieldName = "AccessCount";
    }
}
