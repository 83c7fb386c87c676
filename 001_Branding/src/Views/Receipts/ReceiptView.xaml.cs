/*
 * Code-behind for a receipt page built from its XAML markup.
 */
using Branding.Controls;
using Branding.MarkupExtensions;
using Branding.ViewModels.Receipts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views.Receipts
{
	public partial class ReceiptView : ContentPage
	{
		public ReceiptView()
		{
			// Loads the XAML-declared controls into this page.
			InitializeComponent();
		}
	}
}
