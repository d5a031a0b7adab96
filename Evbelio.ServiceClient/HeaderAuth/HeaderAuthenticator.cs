/*
 * Builds the value of an HTTP Authorization header for one of several request kinds. An instance
 * is fixed to one GateKeeperType at construction. GetHeader creates the matching gatekeeper object
 * and fills its ClientInfo from ClientSender.ClientIndividual. GetHeaderValue then wraps that
 * object in a DataPackager addressed from the client profile to the server profile, turns it into
 * an envelope using the caller's signing and encryption keys, and encodes the envelope as Base64
 * JSON. The latest result is also kept in AuthenticationHeader, so callers can read it again
 * without rebuilding it.
 */
using System;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Evbelio.Mail;
using Evbelio.Mail.GateKeepers;
using Evbelio.Mail.Transport;

namespace Evbelio.ServiceClient.HeaderAuth
{
    public class HeaderAuthenticator
    {
        /// <summary>
        /// Set only by the first constructor and never changed afterwards, because the setter is
        /// private; this value alone decides which branch GetHeader takes.
        /// </summary>
        public GateKeeperType AuthenticationType { get; private set; }

        /// <summary>
        /// Null until GetHeader runs. After that it holds the header from the latest call, or null
        /// when the type matched no case.
        /// </summary>
        public AuthenticationHeaderValue? AuthenticationHeader { get; private set; }

        /// <summary>
        /// Stored only by the second constructor; stays null when the one-argument constructor is
        /// used.
        /// </summary>
        private ProfileConfirmationCode? ClientPhoneCofirmCode { get; set; }

        public HeaderAuthenticator( GateKeeperType AuthType )
        {
            this.AuthenticationType = AuthType;
        }

        /// <summary>
        /// Chains to the one-argument constructor first, so AuthenticationType is set before the
        /// confirmation code is stored.
        /// </summary>
        public HeaderAuthenticator( GateKeeperType AuthType, ProfileConfirmationCode PhoneConfirmationCode )
            : this( AuthType )
        {
            this.ClientPhoneCofirmCode = PhoneConfirmationCode;
        }

        /// <summary>
        /// The two key strings are not inspected here; every branch passes them unchanged to
        /// GetHeaderValue. Every branch assigns AuthenticationHeader before returning, so the
        /// property and the returned value always match.
        /// </summary>
        public async Task<AuthenticationHeaderValue?> GetHeader( string SigningSk, string EncryptSk )
        {
            switch ( AuthenticationType )
            {
                // Every case follows one pattern: a new gatekeeper of the matching type with only
                // ClientInfo set, read from ClientSender.ClientIndividual at call time, so a
                // change to that value shows up in the next header built.
                case GateKeeperType.AlterProfile:
                    {
                        AlterExistingProfileGateKeeper alterKeeper = new AlterExistingProfileGateKeeper
                        {
                            ClientInfo = ClientSender.ClientIndividual,
                        };

                        return AuthenticationHeader =
                            await GetHeaderValue<AlterExistingProfileGateKeeper>( alterKeeper, SigningSk, EncryptSk );
                    }
                case GateKeeperType.CreateNewProfile:
                    {
                        NewProfileCreateGateKeeper newKeeper = new NewProfileCreateGateKeeper
                        {
                            ClientInfo = ClientSender.ClientIndividual,
                        };

                        return AuthenticationHeader = await GetHeaderValue<NewProfileCreateGateKeeper>( newKeeper, SigningSk, EncryptSk );
                    }
                case GateKeeperType.RequestNewProfile:
                    {
                        NewProfileRequestGateKeeper newKeeper = new NewProfileRequestGateKeeper
                        {
                            ClientInfo = ClientSender.ClientIndividual,
                        };

                        return AuthenticationHeader = await GetHeaderValue<NewProfileRequestGateKeeper>( newKeeper, SigningSk, EncryptSk );
                    }
                case GateKeeperType.Messaging:
                    {
                        MessagingGateKeeper headKeeper = new MessagingGateKeeper
                        {
                            ClientInfo = ClientSender.ClientIndividual,
                        };

                        return AuthenticationHeader = await GetHeaderValue<MessagingGateKeeper>( headKeeper, SigningSk, EncryptSk );
                    }
                case GateKeeperType.ReKeyProfile:
                    {
                        ReKeyProfileGateKeeper reKeyKeeper = new ReKeyProfileGateKeeper
                        {
                            ClientInfo = ClientSender.ClientIndividual,
                        };

                        return AuthenticationHeader = await GetHeaderValue<ReKeyProfileGateKeeper>( reKeyKeeper, SigningSk, EncryptSk );
                    }
                case GateKeeperType.RequestReKeyProfile:
                    {
                        ReKeyProfileRequestGateKeeper reKeyKeeper = new ReKeyProfileRequestGateKeeper
                        {
                            ClientInfo = ClientSender.ClientIndividual,
                        };

                        return AuthenticationHeader = await GetHeaderValue<ReKeyProfileRequestGateKeeper>( reKeyKeeper, SigningSk, EncryptSk );
                    }
                case GateKeeperType.RequestAlterProfile:
                    {
                        AlterExistingProfileRequestGateKeeper alterKeeper = new AlterExistingProfileRequestGateKeeper
                        {
                            ClientInfo = ClientSender.ClientIndividual,
                        };

                        return AuthenticationHeader = await GetHeaderValue<AlterExistingProfileRequestGateKeeper>( alterKeeper, SigningSk, EncryptSk );
                    }
                case GateKeeperType.ProfileByPhoneLookup:
                    {
                        ProfileByPhoneLookupGateKeeper alterKeeper = new ProfileByPhoneLookupGateKeeper
                        {
                            ClientInfo = ClientSender.ClientIndividual,
                        };

                        return AuthenticationHeader = await GetHeaderValue<ProfileByPhoneLookupGateKeeper>( alterKeeper, SigningSk, EncryptSk );
                    }
                case GateKeeperType.ContactInvite:
                    {
                        ContactInviteGateKeeper inviteKeeper = new ContactInviteGateKeeper
                        {
                            ClientInfo = ClientSender.ClientIndividual,
                        };

                        return AuthenticationHeader = await GetHeaderValue<ContactInviteGateKeeper>( inviteKeeper, SigningSk, EncryptSk );
                    }
                case GateKeeperType.UpdatePushNotify:
                    {
                        UpdatePushNotifyGateKeeper updateKeeper = new UpdatePushNotifyGateKeeper
                        {
                            ClientInfo = ClientSender.ClientIndividual,
                        };

                        return AuthenticationHeader = await GetHeaderValue<UpdatePushNotifyGateKeeper>( updateKeeper, SigningSk, EncryptSk );
                    }
                // A GateKeeperType with no case here gives null instead of an exception, and it
                // also clears a header left over from an earlier call.
                default:
                    return AuthenticationHeader = null;
            }
        }

        /// <summary>
        /// Both profiles must already exist. The ! after ClientSender.ClientIndividual and
        /// ServerRecipient.ServerIndividual only silences nullable warnings and adds no runtime
        /// check.
        /// </summary>
        private async Task<AuthenticationHeaderValue> GetHeaderValue<T>( T Package, string SigningSk, string EncryptSk )
        {
            DataPackager<T> AuthPackage = new DataPackager<T>( new BasicIndividualProfile( ClientSender.ClientIndividual! ), new BasicIndividualProfile( ServerRecipient.ServerIndividual! ), Package );

            // The keys are passed by parameter name, so their order in this call does not matter.
            SimpleTransportEnvelope Env = AuthPackage.CreateSystemSTE( SenderSigningSk: SigningSk, SenderCryptSk: EncryptSk );

            // Serialization and encoding run on the thread pool through Task.Run, which keeps that
            // work off the calling thread; this is the method's only await.
            String EncodedSystemEnv = await Task.Run( () =>
            {
                // The envelope becomes JSON text, then UTF-8 bytes, then Base64, so the header
                // value holds only Base64 characters; for example, the two bytes of the text {}
                // would encode as e30=.
                return Convert.ToBase64String( Encoding.UTF8.GetBytes( JsonConvert.SerializeObject( Env ) ) );
            } );

            // The scheme comes from TransportAuthenticationHeaderKey.Bearer and the parameter is
            // the encoded envelope.
            return new AuthenticationHeaderValue( TransportAuthenticationHeaderKey.Bearer, EncodedSystemEnv );
        }
    }
}
