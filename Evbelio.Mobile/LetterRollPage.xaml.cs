/*
 * Shows the list of entries for one message id, loaded from local data, and opens reply,
 * attachment and signature pages for that id. The constructor copies the receiving mode from the
 * parent page's view model, so the parent's view model must exist before this page is built.
 */
using System;
using System.Collections.Generic;

using Evbelio.Mail;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evbelio.Mobile.DataPuller;
using Evbelio.Mobile.SubUsers;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LetterRollPage : ContentPage
    {
        internal LetterRollViewModel BindLetterRollViewModel { get; set; }

        MessagesPage ActionParent { get; set; }

        internal List<EvbelioMsgItem> items = new List<EvbelioMsgItem>();
        internal string FilterMessageId = "";

        BasicIndividualProfile Sender { get; set; }

        public LetterRollPage(MessagesPage parent, string MessageId, BasicIndividualProfile sender)
        {
            InitializeComponent();

            ActionParent = parent;
            Sender = sender;

            BindLetterRollViewModel = new LetterRollViewModel();
            // Copied once at construction, so later mode changes on the parent are not seen by the
            // signatures page or the data load.
            BindLetterRollViewModel.IsModeReceiving = ActionParent.BindMessagesViewModel.IsModeReceiving;

            this.BindingContext = BindLetterRollViewModel;

            // The reply button is enabled only when the current sub-user has the send permission.
            BindLetterRollViewModel.IsReplyButtonEnabled = SubUserHelper.ShouldBeEnabled(SubUserHelper.ControlFunctionType.CanSend);
            FilterMessageId = MessageId;

            LetterRollListView.HasUnevenRows = true;
            // Binding to "." makes the list show the initially empty items collection until the
            // load finishes.
            LetterRollListView.SetBinding(ListView.ItemsSourceProperty, new Binding("."));
            LetterRollListView.BindingContext = items;

            LetterRollListView.IsPullToRefreshEnabled = false;

            btnReply.Clicked += BtnReply_ClickedAsync;
            btnGetAttachments.Clicked += BtnGetAttachments_Clicked;

            var toolbarSignatures = new ToolbarItem { Text = "Signatures" };
            toolbarSignatures.Clicked += async (s, e) => await Navigation.PushAsync(new SingleMessagePage(FilterMessageId, BindLetterRollViewModel.IsModeReceiving));
            ToolbarItems.Add(toolbarSignatures);

            // LoadFormData is async void, so the constructor returns before the data arrives.
            LoadFormData();
        }

        private async void BtnGetAttachments_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushModalAsync(new AttachmentPage(FilterMessageId, ActionParent.BindMessagesViewModel.IsModeReceiving));
        }

        private async void BtnReply_ClickedAsync(object sender, EventArgs e)
        {
            await this.Navigation.PushModalAsync(new ReplyMessagePage(ActionParent, Sender));
        }

        private async void LoadFormData()
        {
            // Assigning both the field and ItemsSource keeps items pointing at the list actually
            // on screen.
            LetterRollListView.ItemsSource = items = await DataPuller.DataPuller.PullSingleLetterRollLocal(FilterMessageId, BindLetterRollViewModel.IsModeReceiving);
        }

    }
}
