/*
 * Code-behind for a Xamarin.Forms page whose layout is declared in XAML compiled at build time.
 */
using Branding.ViewModels.News;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetailView : ContentPage
    {
        public NewsDetailView()
        {
            // Builds the elements declared in this page's XAML markup.
            InitializeComponent();
        }
    }
}
