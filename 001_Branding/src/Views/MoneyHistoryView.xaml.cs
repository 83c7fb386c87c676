/*
 * XAML page code-behind that asks its bound view model to load data whenever the page appears.
 */
using System;

using Xamarin.Forms;

namespace Branding.Views
{
	public partial class MoneyHistoryView : ContentPage
	{
        public MoneyHistoryView()
        {
            InitializeComponent();
        }

        async protected override void OnAppearing()
        {
            base.OnAppearing();

            // BindingContext must implement ILoadableViewModel before the page appears, or this
            // cast throws.
            await ((ViewModels.ILoadableViewModel)BindingContext).OnLoad();
        }
	}
}
