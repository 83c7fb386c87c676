/*
 * Code-behind for a compiled XAML page whose constructor only builds its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Branding.ViewModels.Donations;

namespace Branding.Views.Donations
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CharityDonationView : ContentPage
	{
		public CharityDonationView()
		{
			// Named XAML elements exist only after this runs.
			InitializeComponent ();
		}
	}
}
