/*
 * Page that, whenever it appears, awaits OnLoad on its binding context, so data reloads on each
 * display.
 */
using System;
using Branding.ViewModels;
using Xamarin.Forms;

namespace Branding.Views
{
    public partial class CreateVoucherView : ContentPage
    {
        public CreateVoucherView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // BindingContext must implement ILoadableViewModel by this point, or the cast throws.
            await ((ILoadableViewModel)BindingContext).OnLoad();
        }
    }
}
