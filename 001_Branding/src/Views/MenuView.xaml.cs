using Xamarin.Forms;

namespace Branding.Views
{
    /// <summary>The menu of BrandingPage: each entry asks MenuViewModel to show its page.</summary>
    public partial class MenuView : ContentPage
    {
        public MenuView()
        {
            InitializeComponent();
        }
    }
}
