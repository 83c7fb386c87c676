/*
 * Code-behind for a Xamarin.Forms page that loads its bound view model when the page appears and
 * passes list taps and search-box edits to that view model's commands.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Branding.ViewModels.MallShops;
using Branding.ViewModels;

namespace Branding.Views.MallShops
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MallShopListView : ContentPage
    {
        public MallShopListView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // BindingContext must already be set to a view model that implements
            // ILoadableViewModel.
            await ((ILoadableViewModel)BindingContext).OnLoad();
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            ((MallShopListViewModel)BindingContext).ShowMallShopDetailCommand.Execute(e.Item);
        }

        void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            ((MallShopListViewModel)BindingContext).SearchCommand.Execute(e.NewTextValue);
        }
    }
}
