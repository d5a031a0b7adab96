/*
 * Sends JSON requests to the server over one HttpClient guarded by a single-slot semaphore, so
 * only one request on a manager is in flight at a time. InitializeHttpClient sets the JSON Accept
 * header and, when the server profile is not yet known, fetches it into ServerRecipient.
 * GetSystemMessageByPost is the common path: it packages the payload into a system envelope,
 * serializes it to a JSON stream, builds an authorization header for the gatekeeper type, and
 * posts it. It then reads the reply as a SimpleTransportEnvelope and unpacks its body with the
 * encryption secret. The Authorization header lives on the client's default headers, so it is set
 * inside the semaphore.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;

using Evbelio.Mail;
using Evbelio.Mail.Transport;
using Evbelio.ServiceClient.HeaderAuth;
using Evbelio.Mail.GateKeepers;

namespace Evbelio.ServiceClient.Transport
{

    public class TransportManager
    {

        /// <summary>
        /// Set only after a successful initialization and never reset in this class.
        /// </summary>
        public bool IsReady { get; private set; } = false;
        private HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Count one, maximum one: at most one caller may use httpClient or change its default
        /// headers at a time.
        /// </summary>
        private SemaphoreSlim httpClientDoorMan = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Cleared in the finally block so a failed initialization can be retried instead of
        /// throwing HttpClientStillInitializingException forever.
        /// </summary>
        private bool IsInitializingHttpClient { get; set; } = false;
        
        private void HttpHeaderInitialize()
        {
            // set up JSON communication
            System.Net.Http.Headers.MediaTypeWithQualityHeaderValue mediaHeader = new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json");
            // The Contains check keeps repeated initializations from adding duplicate Accept
            // entries.
            if (!httpClient.DefaultRequestHeaders.Accept.Contains(mediaHeader))
                httpClient.DefaultRequestHeaders.Accept.Add(mediaHeader);
        }
        /// <summary>
        /// Any exception from the server-ids request propagates and leaves IsReady unchanged.
        /// </summary>
        public async Task InitializeHttpClient()
        {
            if (!IsInitializingHttpClient)
            {
                IsInitializingHttpClient = true;
                try
                {
                    // initialize headers
                    HttpHeaderInitialize();
                    // try for Server Ids
                    if (Evbelio.ServiceClient.ServerRecipient.ServerIndividual == null)
                        Evbelio.ServiceClient.ServerRecipient.ServerIndividual = await GetServerIds();

                }
                catch
                {
                    // throw exception
                    throw;
                } finally
                {
                    // regardless of success or failure, initializing http client has finished
                    IsInitializingHttpClient = false;
                }

                // isReady if everything went well
                IsReady = true;
            } else
            {
                // ClientComManager treats this as success rather than failure.
                throw new HttpClientStillInitializingException();
            }
        }

        #region Key Generation and Envelope Serialization

        /// <summary>
        /// Gets message from server, which should be system Result message 
        /// </summary>
        /// <returns></returns>
        internal async Task<T> GetSystemMessageByPost<T, U>(U Package, string SigningSk, string EncryptSk, Uri FullyQualifiedPathToMethod, CancellationToken cancellationToken, GateKeeperType AuthenticationType = GateKeeperType.Messaging)
        {

            // Sender comes from ClientSender and recipient from ServerRecipient, so both must be
            // set before this call.
            StreamContent StreamEnvelope = await SerializeIntoStreamContent<U>(Package, SigningSk, EncryptSk);
            AuthenticationHeaderValue AtHeader = await new HeaderAuthenticator(AuthenticationType).GetHeader(SigningSk, EncryptSk);
            // The reply is read as an envelope, and its body type T is recovered only after
            // unpacking.
            SimpleTransportEnvelope envelope = await PostStream<SimpleTransportEnvelope>(StreamEnvelope, FullyQualifiedPathToMethod,AtHeader, cancellationToken);
            // The unpack's out profile is required by its signature but discarded here.
            BasicIndividualProfile RecipIgnore = null;
            return new MessageUnpack().UnpackBodyFromSystemMessage<T>(envelope, EncryptSk, out RecipIgnore);
        }

        #endregion Key Generation and Envelope Serialization

        #region PostGet GetStream

        /// <summary>
        /// The semaphore covers only the send and status check; the body is read after release,
        /// since ResponseHeadersRead leaves the content streaming. The cancellation token applies
        /// to the send, not to waiting on the semaphore.
        /// </summary>
        internal async Task<T> PostStream<T>(StreamContent StreamEnvelope, Uri FullyQualifiedPathToMethod, AuthenticationHeaderValue AuthenticationHeader, CancellationToken cancelToken)
        {
            HttpResponseMessage httpClientResponse = null;
            await httpClientDoorMan.WaitAsync();
            try
            {
                // add authentication headers ... here
                httpClient.DefaultRequestHeaders.Authorization = AuthenticationHeader;
                // ... and HTTP POST go
                httpClientResponse = await httpClient.SendAsync(
                    new HttpRequestMessage(HttpMethod.Post, FullyQualifiedPathToMethod) { Content = StreamEnvelope }
                            , HttpCompletionOption.ResponseHeadersRead
                            , cancelToken);
                
                // A non-success status throws here, and the finally block still releases the
                // semaphore.
                httpClientResponse?.EnsureSuccessStatusCode();
            }
            catch
            {
                throw;
            } finally
            {
                httpClientDoorMan.Release();
            }
            
            
            // The reply is read with DataContractJsonSerializer, not Json.NET, so T must be
            // readable by that serializer.
            return await Task.Run(async () =>
            {
                // process post
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(T));
                return (T)deserializer.ReadObject(await httpClientResponse.Content.ReadAsStreamAsync());
            });
    }

        #endregion

        #region Serializing and De-serializing Functions

        /// <summary>
        /// Json.NET serializes the envelope, the result is UTF-8 encoded, and it is wrapped in a
        /// MemoryStream; no Content-Type is set on the returned content.
        /// </summary>
        internal async Task<StreamContent> SerializeIntoStreamContent<T>(T envelope, string SigningSk, string EncryptSk)
        {
            DataPackager<T> package = new DataPackager<T>(new BasicIndividualProfile(Evbelio.ServiceClient.ClientSender.ClientIndividual),new BasicIndividualProfile(Evbelio.ServiceClient.ServerRecipient.ServerIndividual), envelope);
            // create System SimpleTransportEnvelope for serialization
            SimpleTransportEnvelope Env = package.CreateSystemSTE(SigningSk, EncryptSk);
            // serialize into string
            string serEnvelopeString = await Task.Run<string>(() =>
            {
                return JsonConvert.SerializeObject(Env);
            });
            // create ByteArray
            byte[] serEnvelope = Encoding.UTF8.GetBytes(serEnvelopeString);
            return new StreamContent(new System.IO.MemoryStream(serEnvelope));
        }

        /// <summary>
        /// Serializes the object as is, with no sender, recipient or system envelope.
        /// </summary>
        private async Task<StreamContent> SerializeIntoStreamContent<T>(T envelope)
        {
            // serialize into string
            string serEnvelopeString = await Task.Run<string>(() =>
            {
                return JsonConvert.SerializeObject(envelope);
            });
            // create ByteArray
            byte[] serEnvelope = Encoding.UTF8.GetBytes(serEnvelopeString);
            return new StreamContent(new System.IO.MemoryStream(serEnvelope));
        }
        #endregion

        #region Get Server Ids 
        /// <summary>
        /// Gets the indivdual profile of for the server to extract server Ids for unknown server communication
        /// </summary>
        /// <returns></returns>
        private async Task<StandardIndividualProfile> GetServerIds()
        { 
            return await GetServerIds<StandardIndividualProfile>();
        }

        /// <summary>
        /// The GET runs under the same semaphore as posts; parsing happens after release.
        /// </summary>
        private async Task<T> GetServerIds<T>()
        {
            string ById = string.Empty;
            await httpClientDoorMan.WaitAsync();
            try
            {
                ById = await httpClient.GetStringAsync(Paths.ServerPaths.FullyQualifiedPathToGetServerIdsMethod);
            }
            catch
            {
                throw;
            } finally
            {
                httpClientDoorMan.Release();
            }
            
            // Deserializer
            var deserialized = JsonConvert.DeserializeObject<TransportResult>(ById);
            // The reply is JSON twice over: a TransportResult whose ResultString itself holds the
            // JSON of T, such as the server's StandardIndividualProfile.
            return JsonConvert.DeserializeObject<T>(deserialized.ResultString);
        }
        #endregion 

        #region Exceptions
        /// <summary>
        /// Raised when InitializeHttpClient is called while another initialization on the same
        /// manager is still running.
        /// </summary>
        public class HttpClientStillInitializingException : Exception
        {

        }

        public class HttpClientCouldNotInitialize : Exception
        {

        }
        #endregion 
    }



}
