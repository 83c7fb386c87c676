/*
 * Xamarin.Forms page whose XAML is compiled at build time; the constructor only loads that markup.
 */
using Branding.ViewModels.MallShops;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views.MallShops
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MallShopWebSiteView : ContentPage
	{
		public MallShopWebSiteView ()
		{
			InitializeComponent ();
		}
	}
}
