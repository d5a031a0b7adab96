using Newtonsoft.Json;
using System.Threading.Tasks;
using Evbelio.Mail;
using System.Collections.ObjectModel;
using Evbelio.Mobile.Attachments;
using System.Threading;

namespace Evbelio.Mobile.Messages
{
    public interface IMessageSender
    {
        /// <summary>
        /// Sends a message to a recipient
        /// </summary>
        Task SendMessage(string MessageRecipientsJson, 
            ObservableCollection<AttachmentStore> Attachments,
            string MessageSubject, string MessageBody,
            CancellationTokenSource CancelTokenSource);

        /// <summary>
        /// Replies a message by current user
        /// </summary>
        Task ReplyMessage(string MessageRecipientsJson,
            ObservableCollection<AttachmentStore> Attachments,
            string MessageSubject, string MessageBody, string ReplyMessage, 
            CancellationTokenSource CancelTokenSource);

        /// <summary>
        /// Tries to resend any messages not sent
        /// </summary>
        Task SendUnsentDBMessages(CancellationTokenSource CancelTokenSource);
    }
}
