/*
 * List of received or sent letter rolls, chosen by the constructor flag. On each appearance it
 * reloads from the local database. Letter rolls from pull-to-refresh and from the background job
 * are merged in without duplicates, newest first. Tapping marks a roll read and opens
 * LetterRollPage, and the context delete removes it from the database and the list when the
 * sub-user rights allow. Status lines from StatusQueueTimer are shown in labelStatus on the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evbelio.Mobile.BackgroundService;
using Evbelio.Mobile.Constants;
using Evbelio.Mobile.DataPuller;
using Evbelio.Mobile.DisplayStatusQueue;
using Evbelio.Mobile.FrontFacing;
using Evbelio.Mobile.Messages;
using Evbelio.Mobile.SQLite;
using Evbelio.Mobile.SubUsers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : ContentPage
    {
        /// <summary>
        /// IsModeReceiving decides which tables every read, mark and delete below uses.
        /// </summary>
        internal MessagesViewModel BindMessagesViewModel { get; set; }

        /// <summary>
        /// MergeItems and OnDelete replace this list rather than change it, and ShowItems then
        /// reassigns it as ItemsSource.
        /// </summary>
        internal List<EvbelioMsgItem> items = new List<EvbelioMsgItem>();

        /// <summary>
        /// The letter roll last opened from this list: the one a reply goes into.
        /// </summary>
        internal EvbelioMsgItem OpenedItem { get; private set; }

        /// <summary>
        /// Flipped by the App.IsResuming callback; true between sleep and resume, when new letters
        /// raise a notification.
        /// </summary>
        bool IsAppSleeping { get; set; } = false;

        public MessagesPage(bool IsModeReceiving = true)
        {
            InitializeComponent();

            BindMessagesViewModel = new MessagesViewModel { IsModeReceiving = IsModeReceiving };
            BindingContext = BindMessagesViewModel;
            Title = IsModeReceiving ? "Messages" : "Sent Messages";

            MessagesListView.RefreshCommand = new Command(async () => await RefreshFromServer());
            MessagesListView.ItemTapped += MessagesListView_ItemTapped;

            toolbarNew.IsEnabled = SubUserHelper.ShouldBeEnabled(SubUserHelper.ControlFunctionType.CanSend);
            toolbarNew.Clicked += async (s, e) => await Navigation.PushModalAsync(new CreateMessagePage());

            // Both callbacks are static, and assigning them replaces any set by an earlier
            // MessagesPage, so the latest page gets status and resume events.
            StatusQueueTimer.NewDisplayMessage = (message) => Device.BeginInvokeOnMainThread(() => labelStatus.Text = message.Message);
            App.IsResuming = (isResuming) => IsAppSleeping = !isResuming;

            // The Android background job hands over what it pulled from the server.
            MessagingCenter.Subscribe<BackgroundServiceStorage>(this, "", BackgroundServiceStored);
        }

        private void BackgroundServiceStored(BackgroundServiceStorage storage)
        {
            // A list that the menu has replaced no longer listens.
            if (!(Application.Current.MainPage is MasterDetailPage main) || main.Detail.Navigation.NavigationStack.FirstOrDefault() != this)
            {
                // Unsubscribing here stops later deliveries to this replaced page.
                MessagingCenter.Unsubscribe<BackgroundServiceStorage>(this, "");
                return;
            }

            // In receiving mode the count is what the merge actually added. For example, 3 pulled
            // with 1 already listed gives 2. In sent mode the list is left alone and the count is
            // everything pulled.
            int added = BindMessagesViewModel.IsModeReceiving ? MergeItems(storage.Message) : storage.Message?.Count ?? 0;
            if (IsAppSleeping && added > 0)
            {
                DependencyService.Get<INotify>().DisplayNotification(NewMessageNotificationStrings.NotificationTitle, NewMessageNotificationStrings.NotificatioMessage, added);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Cleared first so that rows gone from the database disappear; a merge alone would
                // only add.
                items.Clear();
                MergeItems(await DataPuller.DataPuller.PullDBLocal(BindMessagesViewModel.IsModeReceiving));
            }
            catch
            {
                StatusQueue.AddMessage(MessagesPageStrings.UnableToRefreshFromLocalDB);
            }
        }

        /// <summary>
        /// Adds the items not yet in the list, newest first; returns how many were added.
        /// </summary>
        int MergeItems(List<EvbelioMsgItem> newItems)
        {
            // CompareMsgItem decides what counts as the same item. Except also yields distinct
            // items, so with A and B listed, a new A, C, C adds only C and returns 1. A null input
            // counts as empty.
            var added = (newItems ?? new List<EvbelioMsgItem>()).Except(items, new CompareMsgItem()).ToList();
            items = items.Concat(added).OrderByDescending(i => i.Time).ToList();
            ShowItems();
            return added.Count;
        }

        void ShowItems()
        {
            // A plain List raises no change events, so reassigning ItemsSource is what makes the
            // ListView redraw.
            MessagesListView.ItemsSource = items;
            labelNoMessages.IsVisible = items.Count == 0;
        }

        async Task RefreshFromServer()
        {
            try
            {
                StatusQueue.AddMessage(MessagesPageStrings.StartedSendAnyUnsentMessages);
                // Unsent letters are sent before the pull starts.
                await DependencyService.Get<IMessageSender>().SendUnsentDBMessages(new CancellationTokenSource());

                StatusQueue.AddMessage(MessagesPageStrings.StartedServerDataPull);
                var pulled = await DependencyService.Get<IDataPuller>().PullServerData(new CancellationTokenSource());

                // The pull brings received letter rolls; the sent list is read again for what was sent and read since.
                if (BindMessagesViewModel.IsModeReceiving)
                {
                    MergeItems(pulled);
                }
                else
                {
                    items.Clear();
                    MergeItems(await DataPuller.DataPuller.PullDBLocal(false));
                }
                StatusQueue.AddMessage(MessagesPageStrings.ServerCommunicationCompleted);
            }
            catch
            {
                StatusQueue.AddMessage(MessagesPageStrings.ServerCommunicationFailed);
            }
            finally
            {
                // The spinner stops whether the refresh succeeded or failed.
                MessagesListView.IsRefreshing = false;
            }
        }

        private async void MessagesListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!(e.Item is EvbelioMsgItem item))
                return;

            // Clears the selection highlight left by the tap.
            MessagesListView.SelectedItem = null;
            if (BindMessagesViewModel.IsModeReceiving)
                await new SQLiteWriteOperations().MarkReceivedMessageRead(item.MsgId);
            else
                await new SQLiteWriteOperations().MarkSentMessageRead(item.MsgId);
            // The row's colour changes in memory, so it shows as read without a reload.
            item.IsNew = MessageLists.ColorReadMessage;

            // Set before the push, so LetterRollPage sees this roll as the one opened.
            OpenedItem = item;
            await Navigation.PushAsync(new LetterRollPage(this, item.MsgId, item.SenderFull));
        }

        public async void OnDelete(object sender, EventArgs e)
        {
            if (!((sender as MenuItem)?.CommandParameter is EvbelioMsgItem item))
                return;

            // The menu item is not disabled, so the right is checked when it is used.
            if (!SubUserHelper.ShouldBeEnabled(SubUserHelper.ControlFunctionType.CanDelete))
            {
                await DisplayAlert(Title, MessagesPageStrings.NotAuthorizedToDeleteMessages, "Ok");
                return;
            }

            if (BindMessagesViewModel.IsModeReceiving)
                await new SQLiteWriteOperations().DeleteReceivedMessage(item.MsgId);
            else
                await new SQLiteWriteOperations().DeleteSentMessage(item.MsgId);

            // The item is removed by reference into a new list, which ShowItems then displays.
            items = items.Where(i => i != item).ToList();
            ShowItems();
        }
    }
}
