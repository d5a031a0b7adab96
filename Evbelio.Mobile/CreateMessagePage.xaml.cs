/*
 * Composes and sends a letter. On send, the typed recipients are validated and then looked up on
 * the server behind a wait screen. Numbers without a registered profile are offered an invitation
 * through CreateMessageInviter, and the letter goes through IMessageSender only to the profiles
 * found. InviteNumbers holds the send on a TaskCompletionSource until the inviter answers, so the
 * page closes only after that choice is handled. LookUpRecipients and AddAttachment take the page
 * or collection as arguments and use no state of this page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evbelio.Mail;
using Evbelio.Mobile.Attachments;
using Evbelio.Mobile.Constants;
using Evbelio.Mobile.Helpers;
using Evbelio.Mobile.Messages;
using Evbelio.Mobile.SQLite;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateMessagePage : ContentPage
    {
        /// <summary>
        /// CreateMessageInviter's two buttons: true to invite the numbers not on Evbelio.
        /// </summary>
        public Action<bool> InviteProcessCompleted;

        /// <summary>
        /// Bound to AttachmentsListView in the constructor, so a picked file shows at once;
        /// SendMessage gets the whole collection.
        /// </summary>
        internal ObservableCollection<AttachmentStore> Attachments = new ObservableCollection<AttachmentStore>();

        public CreateMessagePage()
        {
            InitializeComponent();
            AttachmentsListView.ItemsSource = Attachments;

            btnCancel.Clicked += async (s, e) => await Navigation.PopModalAsync();
            btnAttach.Clicked += async (s, e) => await AddAttachment(Attachments);
            btnContacts.Clicked += BtnContacts_Clicked;
            btnSend.Clicked += BtnSend_Clicked;
        }

        private async void BtnContacts_Clicked(object sender, EventArgs e)
        {
            var contactsPage = new ContactsListPage();
            // Picked numbers are appended after what is already typed. For example, "111," is
            // trimmed to "111", then joined with ["222","333"] into "111, 222, 333". When the
            // field is empty, the Where drops the empty string, so the text has no leading comma.
            // The contacts page is then closed.
            contactsPage.SelectedItems = async (numbers) =>
            {
                var recipients = (entryRecipients.Text ?? "").Trim().TrimEnd(',');
                entryRecipients.Text = string.Join(", ", new[] { recipients }.Where(r => r.Length > 0).Concat(numbers));
                await Navigation.PopModalAsync();
            };
            await Navigation.PushModalAsync(contactsPage);
        }

        private async void BtnSend_Clicked(object sender, EventArgs e)
        {
            if (!MessageCreatorHelper.BasicRecipientValidate(entryRecipients.Text ?? "", out List<string> recipients, out string errorMessage))
            {
                await DisplayAlert(Title, errorMessage, "Ok");
                return;
            }

            List<BasicIndividualProfile> profiles = await LookUpRecipients(this, recipients);
            // Nothing is sent and this page stays open with the letter intact.
            if (profiles == null)
            {
                await DisplayAlert(Title, CreateMessagePageStrings.UnableToSendServerNotAvailable, "Ok");
                return;
            }

            // A recipient is known when a profile's number, cut to digits by GetOnlyNumbers,
            // equals it exactly, so recipients match only in that same digits-only form.
            var unknown = recipients.Where(r => !profiles.Any(p => PhoneNumber.GetOnlyNumbers(p.MobilePhoneNumber ?? "") == r)).ToList();
            if (unknown.Count > 0)
            {
                // Awaited, so sending waits for the user's answer about invitations. This step
                // runs even when no recipient is registered.
                await InviteNumbers(unknown);
            }

            // With no registered recipient nothing is sent, but the page still closes below.
            if (profiles.Count > 0)
            {
                try
                {
                    await DependencyService.Get<IMessageSender>().SendMessage(JsonConvert.SerializeObject(profiles), Attachments, entrySubject.Text, editorBody.Text, new CancellationTokenSource());
                }
                catch
                {
                    await DisplayAlert(Title, CreateMessagePageStrings.UnableToSendUnknownError, "Ok");
                    // Returning keeps the page open so the letter can be sent again.
                    return;
                }
            }
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Shows CreateMessageInviter for the numbers and waits for its answer.
        /// </summary>
        private async Task InviteNumbers(List<string> numbers)
        {
            // Each number doubles as the displayed name.
            var contacts = numbers.Select(n => new EvbelioContacts { PhoneNumber = n, CompoundName = n }).ToList();
            var answered = new TaskCompletionSource<bool>();

            InviteProcessCompleted = async (invite) =>
            {
                // Cleared first, so after the first answer the field holds no handler for a later
                // call.
                InviteProcessCompleted = null;
                if (invite)
                {
                    try
                    {
                        await new ContactsInviteHelper().SendInvitationToContacts(contacts);
                    }
                    catch
                    {
                        await DisplayAlert(Title, CreateMessagePageStrings.UnableToSendInviteUnknownError, "Ok");
                    }
                }
                await Navigation.PopModalAsync();
                // Set only after the inviter page is popped, so InviteNumbers resumes with the
                // inviter gone.
                answered.SetResult(invite);
            };

            await Navigation.PushModalAsync(new CreateMessageInviter(contacts, this));
            await answered.Task;
        }

        /// <summary>
        /// The registered profiles of the numbers, looked up behind a wait screen; null when the server cannot be reached.
        /// </summary>
        internal static async Task<List<BasicIndividualProfile>> LookUpRecipients(Page page, List<string> numbers)
        {
            var waitScreen = new WaitScreenGeneric();
            waitScreen.SetActivityIndicatorTextMessage(CreateMessagePageStrings.CheckingForRecipientsText);
            // The wait screen goes on the given page's modal stack. The finally removes it whether
            // the lookup returns or throws, so an exception still reaches the caller.
            await page.Navigation.PushModalAsync(waitScreen);
            try
            {
                return await MessageCreatorHelper.ServerRecipientValidate(numbers, CancellationToken.None);
            }
            finally
            {
                await page.Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// A file the user picks on the phone; nothing when the user cancels.
        /// </summary>
        internal static async Task AddAttachment(ObservableCollection<AttachmentStore> attachments)
        {
            AttachmentStore attachment = await DependencyService.Get<IAttachment>().GetAttachement();
            if (attachment != null)
            {
                attachments.Add(attachment);
            }
        }
    }
}
