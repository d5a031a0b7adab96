/*
 * Table and column names for stored profiles, used when building SQL text.
 */
namespace Evbelio.Mail.Transport
{
    public static class TransportDBProfileConstants
    {
        public const string ProfileTableName = @"Evbelio";
        public const string ProfileEvbelioIdFieldName = @"EvbelioID";
        public const string ProfileEvbelioSignPKFieldName = @"EvbelioSignPK";
        public const string ProfileEvbelioCryptPKFieldName = @"EvbelioCryptPK";
        public const string ProfileUnverifiedNameFieldName = @"UnverifiedName";
        public const string ProfilePhoneNumberFieldName = @"PhoneNumber";
        public const string ProfileLastServerCommunicationFieldName = @"LastServerCommunication";
        public const string ProfileProfileHashFieldName = @"ProfileHash";
        public const string ProfilePhoneConfirmationCodeFieldName = @"PhoneConfirmationCode";
        public const string ProfilePushNotificationId = @"PushNotificationId";
        /// <summary>
        /// Lists the first eight field constants in their order above; PushNotificationId is not
        /// included, so a query built from this list does not read that column.
        /// </summary>
        public static string CommaDelimitedFieldNames = "EvbelioID,EvbelioSignPK,EvbelioCryptPK,UnverifiedName,PhoneNumber,LastServerCommunication,ProfileHash,PhoneConfirmationCode";
    }
}
