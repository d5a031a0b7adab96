/*
 * Modal page for answering the message opened on a MessagesPage. The constructor shows the
 * recipient and a "Re: " subject taken from that page, binds the attachment list and wires the
 * three buttons. Sending looks the recipient up again by phone number and stops on a failed or
 * empty lookup. It passes the found profiles as JSON, with the attachments, subject, body and the
 * opened message's id, to the platform's IMessageSender. The page closes itself on cancel, or
 * after a send that throws nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Evbelio.Mail;
using Evbelio.Mobile.Attachments;
using Evbelio.Mobile.Constants;
using Evbelio.Mobile.Messages;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplyMessagePage : ContentPage
    {
        MessagesPage ParentPage { get; set; }
        BasicIndividualProfile Recipient { get; set; }

        internal ObservableCollection<AttachmentStore> Attachments = new ObservableCollection<AttachmentStore>();

        public ReplyMessagePage(MessagesPage parent, BasicIndividualProfile sender)
        {
            InitializeComponent();
            ParentPage = parent;
            Recipient = sender;

            labelRecipient.Text = sender?.UnverifiedFullName;
            // When OpenedItem is null the subject is just "Re: ", because concatenating null adds
            // nothing.
            entrySubject.Text = "Re: " + parent.OpenedItem?.Subject;
            AttachmentsListView.ItemsSource = Attachments;

            btnCancel.Clicked += async (s, e) => await Navigation.PopModalAsync();
            btnAttach.Clicked += async (s, e) => await CreateMessagePage.AddAttachment(Attachments);
            btnSend.Clicked += BtnSend_Clicked;
        }

        private async void BtnSend_Clicked(object sender, EventArgs e)
        {
            // Looked up again, so that the recipient's current keys are used.
            var asked = new List<string> { PhoneNumber.GetOnlyNumbers(Recipient?.MobilePhoneNumber ?? "") };
            List<BasicIndividualProfile> profiles = await CreateMessagePage.LookUpRecipients(this, asked);
            // Null from the lookup is read as the server being unreachable; an empty list means no
            // recipient was found.
            if (profiles == null)
            {
                await DisplayAlert(Title, CreateMessagePageStrings.UnableToSendServerNotAvailable, "Ok");
                return;
            }
            if (profiles.Count == 0)
            {
                await DisplayAlert(Title, ReplyMessagePageStrings.NoReplyRecipientsFound, "Ok");
                return;
            }
            // This alert only warns; sending goes on with the profiles that were found.
            if (profiles.Count < asked.Count)
            {
                await DisplayAlert(Title, ReplyMessagePageStrings.NotAllReplyRecipientsFound, "Ok");
            }

            try
            {
                // A fresh CancellationTokenSource is made for each send and is not cancelled
                // anywhere on this page.
                await DependencyService.Get<IMessageSender>().ReplyMessage(JsonConvert.SerializeObject(profiles), Attachments, entrySubject.Text, editorBody.Text, ParentPage.OpenedItem.MsgId, new CancellationTokenSource());
            }
            catch
            {
                await DisplayAlert(Title, CreateMessagePageStrings.UnableToSendUnknownError, "Ok");
                return;
            }
            await Navigation.PopModalAsync();
        }
    }
}
