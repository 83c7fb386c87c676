/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Branding.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views.Receipts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstRunReceiptView : ContentPage
    {
        public FirstRunReceiptView()
        {
            // Builds the XAML-defined controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
