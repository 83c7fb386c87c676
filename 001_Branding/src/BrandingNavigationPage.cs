using Xamarin.Forms;

namespace Branding
{
    /// <summary>The navigation stack shown as BrandingPage's detail.</summary>
    public class BrandingNavigationPage : NavigationPage
    {
        public BrandingNavigationPage(Page root) : base(root)
        {
        }
    }
}
