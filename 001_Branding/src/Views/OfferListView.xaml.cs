/*
 * Xamarin.Forms page that asks its binding context to load whenever the page appears, and hands
 * each tapped list item to the view model's voucher command.
 */
using System;
using Xamarin.Forms;
using Branding.ViewModels;

namespace Branding.Views
{
    public partial class OfferListView : ContentPage
    {
        public OfferListView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must implement ILoadableViewModel, or the cast throws.
            await ((ILoadableViewModel)BindingContext).OnLoad();
        }

        /// <summary>
        /// The tapped item becomes the command parameter, and BindingContext must be an
        /// OfferListViewModel.
        /// </summary>
        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            ((OfferListViewModel)BindingContext).CreateVoucherCommand.Execute(e.Item);
        }
    }
}
