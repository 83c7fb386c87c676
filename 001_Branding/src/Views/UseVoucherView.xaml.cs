/*
 * Page code-behind that loads its XAML, then passes a given voucher to the bound view model.
 */
using Branding.ViewModels;

using Xamarin.Forms;
using Dordatro.Mobile.Loyalty;

namespace Branding.Views
{	
	public partial class UseVoucherView : ContentPage
	{	
		public UseVoucherView()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Chains to this() so InitializeComponent sets BindingContext before it is cast and used.
		/// </summary>
		public UseVoucherView(Voucher voucher) : this()
		{
			((UseVoucherViewModel)BindingContext).Voucher = voucher;
		}
	}
}
