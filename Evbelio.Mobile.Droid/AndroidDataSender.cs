/*
 * Android adapter, registered with the Xamarin.Forms dependency service, that forwards send, reply
 * and resend requests to the shared message sender and turns the caller's cancellation source into
 * a token. Send and reply errors surface to the caller, while failures while flushing queued
 * unsent messages are swallowed.
 */
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Evbelio.Mobile.Attachments;
using Evbelio.Mobile.Messages;

[assembly: Xamarin.Forms.Dependency(typeof(Evbelio.Mobile.Droid.AndroidDataSender))]
namespace Evbelio.Mobile.Droid
{
    class AndroidDataSender : IMessageSender
    {
        public async Task ReplyMessage(string MessageRecipientsJson, ObservableCollection<AttachmentStore> Attachments, string MessageSubject, string MessageBody, string ReplyMessage, CancellationTokenSource CancelTokenSource)
        {
            // A null source is replaced with a fresh one that no other code holds, so the call
            // then runs with no way to cancel it; the same applies in the other two methods.
            CancelTokenSource = CancelTokenSource ?? new CancellationTokenSource();

            try
            {
                await MessageSender.ReplyMessage(MessageRecipientsJson, Attachments, MessageSubject, MessageBody, ReplyMessage, CancelTokenSource.Token);
            }
            catch
            {
                throw;
            }
        }

        public async Task SendMessage(string MessageRecipientsJson, ObservableCollection<AttachmentStore> Attachments, string MessageSubject, string MessageBody, CancellationTokenSource CancelTokenSource)
        {
            CancelTokenSource = CancelTokenSource ?? new CancellationTokenSource();

            try
            {
                await MessageSender.SendMessage(MessageRecipientsJson, Attachments, MessageSubject, MessageBody, CancelTokenSource.Token);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Retries messages the local database holds as unsent. Every exception, cancellation
        /// included, is swallowed, so the returned task never faults.
        /// </summary>
        public async Task SendUnsentDBMessages(CancellationTokenSource CancelTokenSource)
        {
            CancelTokenSource = CancelTokenSource ?? new CancellationTokenSource();

            // ignore any errors if we can not send the messages out
            try
            {
                await MessageSender.ProcessUnsentDBMessages(CancelTokenSource.Token);
            }
            catch
            {
                //ignore
            }
        }
    }
}
