/*
 * Code-behind for a compiled XAML page whose constructor only builds the layout defined in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class CheckinView : ContentPage
	{
		public CheckinView ()
		{
			InitializeComponent ();
		}
	}
}
