/*
 * Xamarin.Forms page that has its bound view model load data each time the page appears.
 */
using System;

using Xamarin.Forms;
using Branding.ViewModels.Donations;
using Branding.ViewModels;

namespace Branding.Views.Donations
{
    public partial class CharityListView : ContentPage
    {
        public CharityListView()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must implement ILoadableViewModel by now, or this cast throws.
            await ((ILoadableViewModel)BindingContext).OnLoad();
        }
    }
}
