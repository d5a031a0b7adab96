/*
 * Code-behind for a page that stacks a TestContentView above a button, and subscribes to changes
 * in the view's item collection once the XAML has loaded.
 */
using Evbelio.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestContentPage : ContentPage
    {
        public TestContentPage()
        {
            InitializeComponent();
            // Items is created in TestView's constructor, which InitializeComponent runs, so this
            // must come after it.
            TestView.Items.CollectionChanged += Items_CollectionChanged;
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }
    }
}
