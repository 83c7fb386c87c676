/*
 * Page that asks its bound view model to load each time it appears.
 */
using System;
using Branding.ViewModels;
using Xamarin.Forms;

namespace Branding.Views
{
	public partial class WaitView : ContentPage
	{
		public WaitView ()
		{
			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// BindingContext must implement ILoadableViewModel before the page appears, or this
			// cast throws.
			await ((ILoadableViewModel)BindingContext).OnLoad();
		}
	}
}
