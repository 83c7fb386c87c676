/*
 * Code-behind for a receipt preview page whose layout is declared in XAML.
 */
using Branding.MarkupExtensions;
using Branding.ViewModels.Receipts;
using FFImageLoading.Forms;
using Lottie.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views.Receipts
{
	public partial class PreviewReceiptView : ContentPage
	{
		public PreviewReceiptView()
		{
			// Builds the page's controls from its XAML markup.
			InitializeComponent();
		}
	}
}
