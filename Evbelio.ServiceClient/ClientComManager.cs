/*
 * Exposes every server request the client makes through one object that holds two TransportManager
 * instances. WriteMessageToServer uses its own instance, and all other calls share the first one.
 * The constructor sets the server paths; InitializeHttpClient must then succeed before requests,
 * because it loads the server's profile that packaging uses as the recipient. Each request method
 * picks a path and a gatekeeper type and hands its package and secrets to GetSystemMessageByPost,
 * except ReadMessagesFromServer, which posts directly. Static holders at the end keep the client's
 * profile, the server's profile and server identifiers for the whole process.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Evbelio.Mail;
using Evbelio.Mail.Transport;

using Evbelio.ServiceClient.Transport;
using Evbelio.ServiceClient.HeaderAuth;
using Evbelio.Mail.GateKeepers;
using Evbelio.Mail.Message;

namespace Evbelio.ServiceClient
{
    public class ClientComManager
    {

        /// <summary>
        /// Carries reads, confirmations, peeks, profile, contact and push-notify requests; each
        /// TransportManager queues its posts behind its own semaphore.
        /// </summary>
        private TransportManager TransportMgr;
        /// <summary>
        /// Used only for writing messages, so a write is not queued behind reads waiting on
        /// TransportMgr's semaphore.
        /// </summary>
        private TransportManager TransportSenderMgr;

        /// <summary>
        /// Paths must be set first, because every request method reads its URI from
        /// Paths.ServerPaths; the managers stay not ready until InitializeHttpClient runs.
        /// </summary>
        public ClientComManager(string ServerPath)
        {
            // initialize server paths
            Paths.ServerPaths.InitializePaths(ServerPath);
            // define transport cyclers
            TransportMgr = new TransportManager();
            TransportSenderMgr = new TransportManager();
        }

        /// <summary>
        /// Initializes TransportMgr then TransportSenderMgr in order, so a throw from the first
        /// leaves the second uninitialized.
        /// </summary>
        public async Task<bool> InitializeHttpClient()
        {
            try
            {
                await TransportMgr.InitializeHttpClient();
                await TransportSenderMgr.InitializeHttpClient();
                return true;
            }
            catch (TransportManager.HttpClientStillInitializingException)
            {
                // True here only means an initialization is already running; if TransportMgr threw
                // this, TransportSenderMgr was skipped and that other run may still fail.
                return true;
            }
            catch (Exception)
            {
                // Any other failure, such as the server-ids request failing, is swallowed and
                // reported as false.
                return false;
            }
        }

        /// <summary>
        /// Unlike the other requests, the reply is deserialized straight into a list of envelopes
        /// without unpacking a system message.
        /// </summary>
        public async Task<List<Mail.Transport.SimpleTransportEnvelope>> ReadMessagesFromServer(List<string> MessageIds, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        { 
            // The message ids are packaged and signed into a system envelope with the client as
            // sender and the server as recipient.
            StreamContent StreamEnvelope = await TransportMgr.SerializeIntoStreamContent<List<string>>(MessageIds, SigningSk, EncryptSk);
            AuthenticationHeaderValue AtHeader = await new HeaderAuthenticator(GateKeeperType.Messaging).GetHeader(SigningSk,EncryptSk);
            return await TransportMgr.PostStream<List<Mail.Transport.SimpleTransportEnvelope>>(StreamEnvelope, Paths.ServerPaths.FullyQualifiedPathToReadMessageMethod, AtHeader, cancellationToken);
        }

        /// <summary>
        /// Goes through TransportSenderMgr so writes have their own HttpClient and semaphore.
        /// </summary>
        public async Task<List<TransportResult>> WriteMessageToServer(Mail.Transport.SimpleTransportEnvelope envelope, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        {
            return await TransportSenderMgr.GetSystemMessageByPost<List<TransportResult>, SimpleTransportEnvelope>(envelope, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToWriteMessageMethod, cancellationToken, GateKeeperType.Messaging);
        }

        public async Task<List<TransportResult>> ConfirmReceivedMessage(List<string> MessageIds, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        {
            return await TransportMgr.GetSystemMessageByPost<List<TransportResult>, List<string>>(MessageIds, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToConfirmReceivedMessageMethod, cancellationToken, GateKeeperType.Messaging);
        }

        public async Task<List<TransportResult>> CheckIfMessageReceived(string SenderId, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        {
            return await TransportMgr.GetSystemMessageByPost<List<TransportResult>, string>(SenderId, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToCheckIfMessageReceivedMethod, cancellationToken, GateKeeperType.Messaging);
        }

        public async Task<List<TransportPeekResult>> PeekMessages(string RecipientId, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        {
            return await TransportMgr.GetSystemMessageByPost<List<TransportPeekResult>, string>(RecipientId, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToPeekMessageMethod, cancellationToken, GateKeeperType.Messaging);
        }

        /// <summary>
        /// The string is sent as the package exactly as given; the cancellation token defaults so
        /// callers may omit it.
        /// </summary>
        public async Task<TransportProfileResult> NewProfileRequest(string EmptyString,string SigningSk, string EncryptSk, CancellationToken cancellationToken = default)
        {
            // no empty profile needs to be sent via stream for this
            return await TransportMgr.GetSystemMessageByPost<TransportProfileResult, string>(EmptyString, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToNewProfileRequestMethod, cancellationToken, GateKeeperType.RequestNewProfile);
        }

        /// <summary>
        /// Uses the CreateNewProfile gatekeeper type for the authentication header.
        /// </summary>
        public async Task<TransportProfileResult> NewProfileCreate (ProfileConfirmationCode ConfirmationCode, string SigningSk, string EncryptSk, CancellationToken cancellationToken = default)
        {
            return await TransportMgr.GetSystemMessageByPost<TransportProfileResult, ProfileConfirmationCode>(ConfirmationCode, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToNewProfileCreateMethod, cancellationToken,GateKeeperType.CreateNewProfile);
        }

        /// <summary>
        /// Sends a confirmation code but authenticates with the AlterProfile gatekeeper type.
        /// </summary>
        public async Task<TransportProfileResult> AlterProfileCreate(ProfileConfirmationCode ConfirmationCode, string SigningSk, string EncryptSk, CancellationToken cancellationToken = default)
        {
            return await TransportMgr.GetSystemMessageByPost<TransportProfileResult, ProfileConfirmationCode>(ConfirmationCode, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToAlterProfileMethod, cancellationToken, GateKeeperType.AlterProfile);
        }

        /// <summary>
        /// Sends the whole altered profile as the package under the RequestAlterProfile gatekeeper
        /// type.
        /// </summary>
        public async Task<TransportProfileResult> AlterProfileRequest(BasicIndividualProfile AlteredProfile, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        {
            return await TransportMgr.GetSystemMessageByPost<TransportProfileResult, BasicIndividualProfile>(AlteredProfile, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToAlterProfileRequestMethod, cancellationToken, GateKeeperType.RequestAlterProfile);
        }

        /// <summary>
        /// Same shape as AlterProfileCreate, with the ReKeyProfile path and gatekeeper type.
        /// </summary>
        public async Task<TransportProfileResult> ReKeyProfile(ProfileConfirmationCode ConfirmationCode, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        {
            return await TransportMgr.GetSystemMessageByPost<TransportProfileResult, ProfileConfirmationCode>(ConfirmationCode, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToReKeyProfileMethod, cancellationToken, GateKeeperType.ReKeyProfile);
        }

        /// <summary>
        /// Sends the profile under the RequestReKeyProfile gatekeeper type; the reply is a single
        /// profile result.
        /// </summary>
        public async Task<TransportProfileResult> ReKeyProfileRequest(BasicIndividualProfile AlteredProfile, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        {
            return await TransportMgr.GetSystemMessageByPost<TransportProfileResult, BasicIndividualProfile>(AlteredProfile, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToReKeyProfileRequestMethod, cancellationToken, GateKeeperType.RequestReKeyProfile);
        } 

        /// <summary>
        /// All phone numbers go in one request and come back in one combined result.
        /// </summary>
        public async Task<TransportProfileByPhoneResult> GetProfilesByPhone(List<string> PhoneNumbers, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        {
            return await TransportMgr.GetSystemMessageByPost<TransportProfileByPhoneResult, List<string>>(PhoneNumbers, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToProfileByPhoneMethod, cancellationToken, GateKeeperType.ProfileByPhoneLookup);
        }

        /// <summary>
        /// One request for the whole contact list; the reply is a list of per-contact results.
        /// </summary>
        public async Task<List<TransportContactsMessageResult>> ContactsInvite(List<ContactsInviteMessage> Contacts, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        {
            return await TransportMgr.GetSystemMessageByPost<List<TransportContactsMessageResult>, List<ContactsInviteMessage>>(Contacts, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToInviteContactsMethod, cancellationToken, GateKeeperType.ContactInvite);
        }
        
        /// <summary>
        /// Returns a single TransportResult rather than a list.
        /// </summary>
        public async Task<TransportResult> UpdatePushNotify(PushNotifyDigest PushNotify, string SigningSk, string EncryptSk, CancellationToken cancellationToken)
        {
            return await TransportMgr.GetSystemMessageByPost<TransportResult,PushNotifyDigest>(PushNotify, SigningSk, EncryptSk, Paths.ServerPaths.FullyQualifiedPathToUpdatePushNotifyMethod, cancellationToken, GateKeeperType.UpdatePushNotify);
        }
        
    }



    /// <summary>
    /// SerializeIntoStreamContent wraps this in a new BasicIndividualProfile as the sender of every
    /// packaged request, so callers set it before sending.
    /// </summary>
    public static class ClientSender
    {
        public static BasicIndividualProfile ClientIndividual { get; set; } = null;
    }

    /// <summary>
    /// Filled by TransportManager.InitializeHttpClient when still null, and used as the recipient
    /// of every packaged request.
    /// </summary>
    public static class ServerRecipient
    {
        public static StandardIndividualProfile ServerIndividual { get; set; } = null;
    }

    /// <summary>
    /// Server identifiers kept process-wide; each stays null until assigned.
    /// </summary>
    public static class ServerIds
    {
        public static string EvbelioNumber { get; set; } = null;
        public static string PublicSigningKeyBase64 { get; set; } = null;
        public static string PublicEncryptionKeyBase64 { get; set; } = null;
    }

}
