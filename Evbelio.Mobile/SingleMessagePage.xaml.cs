/*
 * Shows a message's signatures: the constructor starts an async load by message id and
 * received-or-sent mode, and the list it returns becomes the list view's items when it finishes.
 */
using Evbelio.Mobile.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleMessagePage : ContentPage
    {
        public SingleMessagePage(string MessageId, bool IsModeReceiving)
        {
            InitializeComponent();
            LoadSignatures(MessageId, IsModeReceiving);
        }

        private async void LoadSignatures(string MessageId, bool IsModeReceiving)
        {
            SignaturesListView.ItemsSource = await MessagesSignaturesHelper.GetMsgsSignaturesLetterRoll(MessageId, IsModeReceiving);
        }
    }
}
