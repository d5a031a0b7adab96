/*
 * Shows the attachments of one message on a modal page and lets the user save them to the device.
 * The constructor wires the handlers and starts an asynchronous load of the attachment list, which
 * later replaces the empty list. Tapping a row downloads that one file, and the save button
 * downloads all of the message's attachments. Both paths get a local file path from
 * AttachmentPuller and pass it to the platform IAttachment service, reporting download and save
 * failures in separate alerts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evbelio.Mobile.Attachments;
using Evbelio.Mobile.Constants;
using Evbelio.Mobile.Helpers;
using Evbelio.Mobile.SubUsers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentPage : ContentPage
    {
        /// <summary>
        /// Message id passed to every AttachmentPuller call on this page.
        /// </summary>
        internal string FilterMessageId { get; set; } = "";
        AttachmentViewModel BindingViewModel;
        /// <summary>
        /// Starts empty, so the save button does nothing until LoadFormData has filled it.
        /// </summary>
        internal List<AttachmentPullerStorage> items = new List<AttachmentPullerStorage>();
        public AttachmentPage(string MessageId, bool IsReceivingMode)
        {
            InitializeComponent();

            FilterMessageId = MessageId;

            BindingViewModel = new AttachmentViewModel { IsReceivingMode = IsReceivingMode };

            BindingContext = BindingViewModel;

            AttachmentsListView.HasUnevenRows = true;
            AttachmentsListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("."));
            AttachmentsListView.BindingContext = items;

            AttachmentsListView.ItemTapped += AttachmentsListView_ItemTapped;

            btnSaveAttachments.Clicked += btnSaveAttachments_Clicked;

            btnClose.Clicked += BtnClose_Clicked;

            AttachmentsListView.IsPullToRefreshEnabled = false;
            // The tap handler checks this flag and ignores taps when it is false.
            BindingViewModel.CanSaveAttachments = SubUserHelper.ShouldBeEnabled(SubUserHelper.ControlFunctionType.CanEdit);

            // Not awaited: the constructor returns at once and the list fills when the pull
            // finishes.
            LoadFormData();
        }

        void BtnClose_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        async void btnSaveAttachments_Clicked(object sender, EventArgs e)
        {
            // Also covers a save press before loading ends or for a message without attachments.
            if (items == null || items?.Count == 0)
                return;

            try
            {
                var LocalFilePath = await AttachmentPuller.PullAndSaveLetterRollAttachmentsLocally(FilterMessageId, BindingViewModel.IsReceivingMode);

                // The inner try keeps a save failure apart from a download failure, so each gets
                // its own message.
                try
                {
                    await DependencyService.Get<IAttachment>().SaveAttachement(LocalFilePath);
                }
                catch
                {
                    await DisplayAlert(Title, "Unable to save attachment(s). Make sure Evbelio has permissions to the destination media", "OK");
                }
            }
            catch
            {
                await DisplayAlert(Title, "Unable to retrieve attachment from message", "OK");
            }



        }

        async void AttachmentsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            if (!BindingViewModel.CanSaveAttachments)
                return;

            var AttachmentFileName = (e.Item as AttachmentPullerStorage).FileName;
            var MsgRefId = (e.Item as AttachmentPullerStorage).LetterRollMessageId;

            try
            {
                var LocalFilePath = await AttachmentPuller.PullAndSaveAttachmentLocally(FilterMessageId, MsgRefId, AttachmentFileName, BindingViewModel.IsReceivingMode);

                try
                {
                    await DependencyService.Get<IAttachment>().SaveAttachement(LocalFilePath);
                }
                catch
                {
                    await DisplayAlert(Title, "Unable to save attachment(s). Make sure Evbelio has permissions to the destination media", "OK");
                }
            }
            catch
            {
                await DisplayAlert(Title, "Unable to retrieve attachment from message", "OK");
            }
        }

        /// <summary>
        /// Errors are caught here because the async void caller cannot observe them.
        /// </summary>
        async void LoadFormData()
        {
            try
            {
                // Sets the field as well as ItemsSource so the save button's empty check sees the
                // loaded list.
                AttachmentsListView.ItemsSource = items = await AttachmentPuller.PullLetterRollAttachmentInfo(FilterMessageId, BindingViewModel.IsReceivingMode);
            }
            catch
            {
                await DisplayAlert(Title, AttachmentPageStrings.CannotGetAttachementFromLetter, "OK");
            }
        }
    }
}
