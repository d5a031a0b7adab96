/*
 * Fills a list view with twenty strings and clears the row selection after each tap, so the same
 * row can be tapped again.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestContentView : ContentView
    {
        public ObservableCollection<string> Items { get; set; }

        public TestContentView()
        {
            InitializeComponent();
            // Items is created after InitializeComponent, so the ItemsSource assignment below sets
            // the list directly instead of relying on the XAML binding.
            Items = new ObservableCollection<string>
            {
                "Item 1",
                "Item 2",
                "Item 3",
                "Item 4",
                "Item 5"
            };

            // Appends "6" through "20", giving twenty entries after the five literals.
            for (int i = 6; i <= 20; i++)
            {
                Items.Add(i.ToString());
            }

            MyListView.ItemsSource = Items;
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // A tap with no item is ignored and the selection is left as it is.
            if (e.Item == null)
                return;

            Console.Write(
                "Item Tapped", "An item was tapped.", "OK");

            ((ListView)sender).SelectedItem = null; //de-select the row
        }
    }
}
