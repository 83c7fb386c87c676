/*
 * Code-behind for a Xamarin.Forms page whose content is declared in XAML.
 */
using Xamarin.Forms;

namespace Branding.Views.Games
{
	public partial class GameBetView : ContentPage
	{
		public GameBetView()
		{
			// Loads the XAML-defined controls; must run before they are used.
			InitializeComponent();
		}
	}
}
