/*
 * Code-behind for a compiled XAML page that loads its view model's data whenever the page appears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Branding.ViewModels;

namespace Branding.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CardView : ContentPage
	{
		public CardView ()
		{
			InitializeComponent ();
		}

		protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must already be a CardViewModel here, or the cast throws.
            await ((CardViewModel)BindingContext).OnLoad();
        }
    }
}
