/*
 * Xamarin.Forms page whose content comes from XAML compiled at build time.
 */
using Branding.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StoreNewsView : ContentPage
	{
		public StoreNewsView ()
		{
			// Builds the page's controls from its XAML markup.
			InitializeComponent ();
		}
	}
}
