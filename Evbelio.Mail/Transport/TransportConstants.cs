/*
 * String names of two service endpoints and of the operations called on them. These are const
 * fields, so their values are compiled into every caller, and changing one means rebuilding each
 * assembly that uses it. Profile operations come in pairs of a plain name and a Request name.
 */
namespace Evbelio.Mail.Transport
{
    public class TransportConstants
    {
        public const string ServiceContractName = @"EvbelioService.svc";
        public const string ServiceGetPublicServerKeysName = @"EvbelioPublicKeys.svc";

        /// <summary>
        /// Each value is the constant's name without its suffix; for example,
        /// WriteMessageToDBMethod is WriteMessage.
        /// </summary>
        public const string WriteMessageToDBMethod = @"WriteMessage";
        public const string ReadMessageFromDBMethod = @"ReadMessage";
        public const string ConfirmReceivedMessageFromDBMethod = @"ConfirmReceivedMessage";
        public const string PeekMessageFromDBMethod = @"PeekMessage";
        public const string CheckIfMessageReceivedFromDBMethod = @"CheckIfMessageReceived";

        public const string GetServerIdsMethod = @"GetServerIds";

        public const string AlterProfileMethod = @"AlterProfile";
        public const string AlterProfileRequestMethod = @"AlterProfileRequest";
        public const string NewProfileMethod = "NewProfileCreate";
        public const string NewProfileRequestMethod = "NewProfileRequest";

        public const string ReKeyProfileMethod = "ReKeyProfile";
        public const string ReKeyProfileRequestMethod = "ReKeyProfileRequest";

        public const string ProfileByPhoneLookupMethod = "ProfileByPhoneLookup";

        public const string InviteContactsMethod = "InviteContacts";

        

        public const string UpdatePushNotifyMethod = "UpdatePushNotify";

    }
}
