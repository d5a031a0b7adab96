/*
 * Code-behind for a content view whose constructor loads its compiled XAML layout through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evbelio.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentsView : ContentView
    {
        public AttachmentsView()
        {
            InitializeComponent();
        }
    }
}
