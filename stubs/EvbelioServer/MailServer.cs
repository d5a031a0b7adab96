// Stand-in for the Evbelio mail server: opens the client's system envelopes and gate keepers,
// keeps profiles, codes and messages in memory, and answers in system envelopes of its own.
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using Evbelio.Mail;
using Evbelio.Mail.GateKeepers;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;
using Newtonsoft.Json;

namespace Evbelio.Server
{
    public class MailServer
    {
        class Account
        {
            public BasicIndividualProfile Profile;
            public DateTime? LastCommunication;
            public string PushNotificationId;
        }

        class Pending
        {
            public BasicIndividualProfile Profile;
            public ProfileConfirmationCode Code;
        }

        class Stored
        {
            public SimpleTransportEnvelope Envelope;
            public bool Reported;
        }

        public StandardIndividualProfile Profile { get; }
        readonly string SigningSk, CryptSk;

        readonly Dictionary<string, Account> Registered = new();
        // Kind of request ("new", "alter", "rekey") and Evbelio number → the profile waiting for its code
        readonly Dictionary<(string, string), Pending> Waiting = new();
        readonly List<Stored> Messages = new();

        static readonly Dictionary<string, GateKeeperType> Gates = new()
        {
            [TransportConstants.NewProfileRequestMethod] = GateKeeperType.RequestNewProfile,
            [TransportConstants.NewProfileMethod] = GateKeeperType.CreateNewProfile,
            [TransportConstants.AlterProfileRequestMethod] = GateKeeperType.RequestAlterProfile,
            [TransportConstants.AlterProfileMethod] = GateKeeperType.AlterProfile,
            [TransportConstants.ReKeyProfileRequestMethod] = GateKeeperType.RequestReKeyProfile,
            [TransportConstants.ReKeyProfileMethod] = GateKeeperType.ReKeyProfile,
            [TransportConstants.ProfileByPhoneLookupMethod] = GateKeeperType.ProfileByPhoneLookup,
            [TransportConstants.InviteContactsMethod] = GateKeeperType.ContactInvite,
            [TransportConstants.UpdatePushNotifyMethod] = GateKeeperType.UpdatePushNotify,
            [TransportConstants.WriteMessageToDBMethod] = GateKeeperType.Messaging,
            [TransportConstants.PeekMessageFromDBMethod] = GateKeeperType.Messaging,
            [TransportConstants.ReadMessageFromDBMethod] = GateKeeperType.Messaging,
            [TransportConstants.ConfirmReceivedMessageFromDBMethod] = GateKeeperType.Messaging,
            [TransportConstants.CheckIfMessageReceivedFromDBMethod] = GateKeeperType.Messaging,
        };

        public MailServer()
        {
            Signer.GetKeys(out byte[] signSk, out byte[] signPk);
            Signer.GetKeys(out byte[] cryptSk, out byte[] cryptPk);
            SigningSk = Convert.ToBase64String(signSk);
            CryptSk = Convert.ToBase64String(cryptSk);
            Profile = new StandardIndividualProfile
            {
                UnverifiedFullName = "Evbelio Server",
                Ids = new SimpleIds
                {
                    EvbelioNumber = Convert.ToBase64String(Seed.RndSeed192()),
                    PublicSigningKeyBase64 = Convert.ToBase64String(signPk),
                    PublicEncryptionKeyBase64 = Convert.ToBase64String(cryptPk)
                }
            };
        }

        public async Task<IResult> Handle(string method, HttpRequest request)
        {
            if (!Gates.TryGetValue(method, out GateKeeperType gate))
                return Results.NotFound();

            string body = await new StreamReader(request.Body).ReadToEndAsync();
            string auth = request.Headers.Authorization.ToString();
            string prefix = TransportAuthenticationHeaderKey.Bearer + " ";

            BasicIndividualProfile sender, keeperSender;
            string bodyJson, keeperJson;
            try
            {
                if (!auth.StartsWith(prefix))
                    return Results.Unauthorized();
                keeperJson = Open(Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(prefix.Length))), out keeperSender);
                bodyJson = Open(body, out sender);
            }
            catch
            {
                return Results.Unauthorized();
            }
            var keeper = keeperJson == "" ? null : JsonConvert.DeserializeObject<BasicGateKeeper>(keeperJson);
            if (bodyJson == "" || keeper?.GateType != gate || keeperSender.Ids.EvbelioNumber != sender.Ids.EvbelioNumber)
                return Results.Unauthorized();

            lock (this)
            {
                switch (method)
                {
                    case TransportConstants.NewProfileRequestMethod: return Reply(sender, NewProfileRequest(sender));
                    case TransportConstants.NewProfileMethod: return Reply(sender, NewProfileCreate(sender, Body<ProfileConfirmationCode>(bodyJson)));
                    case TransportConstants.AlterProfileRequestMethod: return Reply(sender, ChangeRequest("alter", sender, Body<BasicIndividualProfile>(bodyJson)));
                    case TransportConstants.AlterProfileMethod: return Reply(sender, ChangeConfirm("alter", sender, Body<ProfileConfirmationCode>(bodyJson)));
                    case TransportConstants.ReKeyProfileRequestMethod: return Reply(sender, ChangeRequest("rekey", sender, Body<BasicIndividualProfile>(bodyJson)));
                    case TransportConstants.ReKeyProfileMethod: return Reply(sender, ChangeConfirm("rekey", sender, Body<ProfileConfirmationCode>(bodyJson)));
                    case TransportConstants.ProfileByPhoneLookupMethod: return Reply(sender, Lookup(sender, Body<List<string>>(bodyJson)));
                    case TransportConstants.InviteContactsMethod: return Reply(sender, Invite(sender, Body<List<ContactsInviteMessage>>(bodyJson)));
                    case TransportConstants.UpdatePushNotifyMethod: return Reply(sender, UpdatePushNotify(sender, Body<PushNotifyDigest>(bodyJson)));
                    case TransportConstants.WriteMessageToDBMethod: return Reply(sender, Write(sender, Body<SimpleTransportEnvelope>(bodyJson)));
                    case TransportConstants.PeekMessageFromDBMethod: return Reply(sender, Peek(sender, Body<string>(bodyJson)));
                    case TransportConstants.ReadMessageFromDBMethod: return DataContractJson(Read(sender, Body<List<string>>(bodyJson)));
                    case TransportConstants.ConfirmReceivedMessageFromDBMethod: return Reply(sender, Confirm(sender, Body<List<string>>(bodyJson)));
                    default: return Reply(sender, CheckReceived(sender, Body<string>(bodyJson)));
                }
            }
        }

        /// <summary>
        /// Decrypts a system envelope sent to this server and verifies its signatures: the body, or "" when they fail.
        /// </summary>
        string Open(string envelopeJson, out BasicIndividualProfile sender)
        {
            var envelope = JsonConvert.DeserializeObject<SimpleTransportEnvelope>(envelopeJson);
            sender = envelope.Sender;
            return new MessageUnpack().UnpackBodyFromSystemMessageRaw(envelope, CryptSk);
        }

        static T Body<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        IResult Reply<T>(BasicIndividualProfile recipient, T result)
        {
            var envelope = new DataPackager<T>(new BasicIndividualProfile(Profile), recipient, result).CreateSystemSTE(SigningSk, CryptSk);
            return DataContractJson(envelope);
        }

        // The client reads answers with DataContractJsonSerializer
        static IResult DataContractJson<T>(T value)
        {
            var stream = new MemoryStream();
            new DataContractJsonSerializer(typeof(T)).WriteObject(stream, value);
            return Results.Bytes(stream.ToArray(), "application/json");
        }

        static string Digits(string phone) => PhoneNumber.GetOnlyNumbers(phone ?? "");

        static void Sms(string phone, string text) => Console.WriteLine($"SMS to {Digits(phone)}: {text}");

        /// <summary>The sender's account when it is registered under the keys it signs with.</summary>
        Account Known(BasicIndividualProfile sender)
        {
            if (Registered.TryGetValue(sender.Ids.EvbelioNumber ?? "", out Account account)
                && account.Profile.Ids.PublicSigningKeyBase64 == sender.Ids.PublicSigningKeyBase64
                && account.Profile.Ids.PublicEncryptionKeyBase64 == sender.Ids.PublicEncryptionKeyBase64)
            {
                account.LastCommunication = DateTime.UtcNow;
                return account;
            }
            return null;
        }

        const string NotRegistered = "The sender is not registered, or its keys are not the registered ones";

        bool PhoneTaken(string phone, string exceptNumber) =>
            Registered.Values.Any(a => a.Profile.Ids.EvbelioNumber != exceptNumber && Digits(a.Profile.MobilePhoneNumber) == Digits(phone));

        string WaitForCode(string kind, BasicIndividualProfile profile)
        {
            var code = new ProfileConfirmationCode();
            code.ConfirmationCode = code.GenerateConfirmationCode();
            Waiting[(kind, profile.Ids.EvbelioNumber)] = new Pending { Profile = profile, Code = code };
            Sms(profile.MobilePhoneNumber, "Evbelio code " + code.ConfirmationCode.Key);
            return code.ConfirmationCode.Key;
        }

        /// <summary>The waiting profile when the code matches; a wrong code is counted.</summary>
        Pending TakeWaiting(string kind, BasicIndividualProfile sender, ProfileConfirmationCode code, out string error)
        {
            error = null;
            if (!Waiting.TryGetValue((kind, sender.Ids.EvbelioNumber), out Pending pending))
            {
                error = "No request waits for a confirmation code";
                return null;
            }
            if (code?.ConfirmationCode.Key != pending.Code.ConfirmationCode.Key)
            {
                pending.Code.NumberOfTries++;
                error = "Wrong confirmation code";
                return null;
            }
            Waiting.Remove((kind, sender.Ids.EvbelioNumber));
            return pending;
        }

        TransportProfileResult NewProfileRequest(BasicIndividualProfile sender)
        {
            if (!PhoneNumber.IsPhoneNumberValid(sender.MobilePhoneNumber ?? ""))
                return new TransportProfileResult { Success = false, ErrorMessage = "The phone number is not valid" };
            if (Registered.ContainsKey(sender.Ids.EvbelioNumber) || PhoneTaken(sender.MobilePhoneNumber, null))
                return new TransportProfileResult { Success = false, ErrorMessage = "A profile with this phone number or Evbelio number is already registered" };
            WaitForCode("new", sender);
            return new TransportProfileResult { Success = true };
        }

        TransportProfileResult NewProfileCreate(BasicIndividualProfile sender, ProfileConfirmationCode code)
        {
            if (Waiting.TryGetValue(("new", sender.Ids.EvbelioNumber), out Pending waiting) && waiting.Profile.Ids.PublicSigningKeyBase64 != sender.Ids.PublicSigningKeyBase64)
                return new TransportProfileResult { Success = false, ErrorMessage = NotRegistered };
            var pending = TakeWaiting("new", sender, code, out string error);
            if (pending == null)
                return new TransportProfileResult { Success = false, ErrorMessage = error };
            Registered[sender.Ids.EvbelioNumber] = new Account { Profile = pending.Profile, LastCommunication = DateTime.UtcNow };
            return new TransportProfileResult { Success = true, ProfileJson = pending.Profile.ProfileJson() };
        }

        TransportProfileResult ChangeRequest(string kind, BasicIndividualProfile sender, BasicIndividualProfile altered)
        {
            if (Known(sender) == null)
                return new TransportProfileResult { Success = false, ErrorMessage = NotRegistered };
            if (altered?.Ids?.EvbelioNumber != sender.Ids.EvbelioNumber)
                return new TransportProfileResult { Success = false, ErrorMessage = "The Evbelio number of a profile cannot change" };
            if (!PhoneNumber.IsPhoneNumberValid(altered.MobilePhoneNumber ?? ""))
                return new TransportProfileResult { Success = false, ErrorMessage = "The phone number is not valid" };
            if (PhoneTaken(altered.MobilePhoneNumber, sender.Ids.EvbelioNumber))
                return new TransportProfileResult { Success = false, ErrorMessage = "A profile with this phone number is already registered" };
            WaitForCode(kind, altered);
            return new TransportProfileResult { Success = true };
        }

        TransportProfileResult ChangeConfirm(string kind, BasicIndividualProfile sender, ProfileConfirmationCode code)
        {
            var account = Known(sender);
            if (account == null)
                return new TransportProfileResult { Success = false, ErrorMessage = NotRegistered };
            var pending = TakeWaiting(kind, sender, code, out string error);
            if (pending == null)
                return new TransportProfileResult { Success = false, ErrorMessage = error };
            account.Profile = pending.Profile;
            return new TransportProfileResult { Success = true, ProfileJson = pending.Profile.ProfileJson() };
        }

        TransportProfileByPhoneResult Lookup(BasicIndividualProfile sender, List<string> phones)
        {
            if (Known(sender) == null)
                return new TransportProfileByPhoneResult { Success = false, Error = NotRegistered };
            var wanted = (phones ?? new List<string>()).Select(Digits).ToList();
            return new TransportProfileByPhoneResult
            {
                Success = true,
                ProfiesDateStampled = Registered.Values.Where(a => wanted.Contains(Digits(a.Profile.MobilePhoneNumber)))
                    .Select(a => new TransportProfileByPhoneTimeWrapper { Profile = a.Profile, LastProfileCommunicationDateStamp = a.LastCommunication }).ToList()
            };
        }

        List<TransportContactsMessageResult> Invite(BasicIndividualProfile sender, List<ContactsInviteMessage> contacts)
        {
            if (Known(sender) == null)
                return new List<TransportContactsMessageResult> { new TransportContactsMessageResult { Success = false, ErrorMsg = NotRegistered } };
            return (contacts ?? new List<ContactsInviteMessage>()).Select(c =>
            {
                if (!PhoneNumber.IsPhoneNumberValid(Digits(c.NormalizedPhoneNumber)))
                    return new TransportContactsMessageResult { Success = false, UnsuccessfulResult = c, ErrorMsg = "The phone number is not valid" };
                Sms(c.NormalizedPhoneNumber, $"{sender.UnverifiedFullName} invites you to Evbelio Mail: {c.Message}");
                return new TransportContactsMessageResult { Success = true, SuccessMessage = "Invited" };
            }).ToList();
        }

        TransportResult UpdatePushNotify(BasicIndividualProfile sender, PushNotifyDigest digest)
        {
            var account = Known(sender);
            if (account == null)
                return new TransportResult { Success = false, ErrorMsg = NotRegistered };
            byte[] hash = SHA512.HashData(Encoding.UTF8.GetBytes(digest?.NotificationId ?? ""));
            if (digest?.NotificationIdHash != Convert.ToBase64String(hash) || digest.NotificationIdPk != sender.Ids.PublicSigningKeyBase64
                || !Signer.Verify(hash, Convert.FromBase64String(digest.NotificationIdPk), Convert.FromBase64String(digest.NotificationIdHashSignature ?? "")))
                return new TransportResult { Success = false, ErrorMsg = "The push notification id does not verify" };
            account.PushNotificationId = digest.NotificationId;
            return new TransportResult { Success = true };
        }

        List<TransportResult> Write(BasicIndividualProfile sender, SimpleTransportEnvelope envelope)
        {
            TransportResult Fail(string error) => new TransportResult { MessageId = envelope?.LetterId, Success = false, ErrorMsg = error };
            if (Known(sender) == null)
                return new List<TransportResult> { Fail(NotRegistered) };
            if (envelope?.Sender?.Ids?.EvbelioNumber != sender.Ids.EvbelioNumber || string.IsNullOrEmpty(envelope.LetterId))
                return new List<TransportResult> { Fail("The envelope is not the sender's") };
            if (!Registered.TryGetValue(envelope.Recipient?.Ids?.EvbelioNumber ?? "", out Account recipient))
                return new List<TransportResult> { Fail("The recipient is not registered") };

            envelope.DateEnvelopeAcceptedForRelayByServer = DateTime.UtcNow;
            Messages.Add(new Stored { Envelope = envelope });
            if (recipient.PushNotificationId != null)
                Console.WriteLine($"Push to {recipient.PushNotificationId} ({Digits(recipient.Profile.MobilePhoneNumber)}): new Evbelio message");
            return new List<TransportResult> { new TransportResult { MessageId = envelope.LetterId, DatetimeMessageAccepted = envelope.DateEnvelopeAcceptedForRelayByServer, Success = true } };
        }

        IEnumerable<Stored> WaitingFor(BasicIndividualProfile recipient) =>
            Messages.Where(m => m.Envelope.Recipient.Ids.EvbelioNumber == recipient.Ids.EvbelioNumber && m.Envelope.DateEnvelopeReceivedByRecipient == null);

        List<TransportPeekResult> Peek(BasicIndividualProfile sender, string recipientId)
        {
            if (Known(sender) == null || recipientId != sender.Ids.EvbelioNumber)
                return new List<TransportPeekResult>();
            return WaitingFor(sender).Select(m => new TransportPeekResult
            {
                LetterId = m.Envelope.LetterId,
                Sender = m.Envelope.Sender.Ids.EvbelioNumber,
                Recipient = m.Envelope.Recipient.Ids.EvbelioNumber,
                LetterSize = m.Envelope.EnclosedEncryptedLetterRoll?.Length
            }).ToList();
        }

        List<SimpleTransportEnvelope> Read(BasicIndividualProfile sender, List<string> letterIds)
        {
            if (Known(sender) == null || letterIds == null)
                return new List<SimpleTransportEnvelope>();
            return WaitingFor(sender).Where(m => letterIds.Contains(m.Envelope.LetterId)).Select(m => m.Envelope).ToList();
        }

        List<TransportResult> Confirm(BasicIndividualProfile sender, List<string> letterIds)
        {
            if (Known(sender) == null)
                return new List<TransportResult> { new TransportResult { Success = false, ErrorMsg = NotRegistered } };
            return (letterIds ?? new List<string>()).Select(id =>
            {
                var stored = WaitingFor(sender).FirstOrDefault(m => m.Envelope.LetterId == id);
                if (stored == null)
                    return new TransportResult { MessageId = id, Success = false, ErrorMsg = FailCodes.RequestedMessageNotFound.ToString() };
                stored.Envelope.DateEnvelopeReceivedByRecipient = DateTime.UtcNow;
                return new TransportResult { MessageId = id, Success = true };
            }).ToList();
        }

        List<TransportResult> CheckReceived(BasicIndividualProfile sender, string senderId)
        {
            if (Known(sender) == null || senderId != sender.Ids.EvbelioNumber)
                return new List<TransportResult> { new TransportResult { Success = false, ErrorMsg = NotRegistered } };
            var received = Messages.Where(m => m.Envelope.Sender.Ids.EvbelioNumber == senderId && m.Envelope.DateEnvelopeReceivedByRecipient != null && !m.Reported).ToList();
            received.ForEach(m => m.Reported = true);
            return received.Select(m => new TransportResult { MessageId = m.Envelope.LetterId, Success = true, DatetimeMessageAccepted = m.Envelope.DateEnvelopeAcceptedForRelayByServer }).ToList();
        }
    }
}
