/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Branding.Views.MallShops
{
    using Xamarin.Forms;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MallShopDetailView : ContentPage
    {
        public MallShopDetailView()
        {
            // Loads the XAML-declared controls; must run before any named element is accessed.
            this.InitializeComponent();
        }
    }
}
