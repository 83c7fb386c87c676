/*
 * Turns a chosen hobby filter option into a filtered shop list. The list view model is built and
 * loaded, the filter page is closed, and the page now on top of the detail navigation stack is
 * rebound to that list.
 */
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace Branding.ViewModels.MallShops
{
    public class MallShopFilterViewModel: AbstractFilterViewModel
    {
        public MallShopFilterViewModel()
        {
            ShowHobbyFilteredMallShopsCommand = new RelayCommand<FilterOption>(ShowHobbyFilteredMallShops);
        }

        public RelayCommand<FilterOption> ShowHobbyFilteredMallShopsCommand { get; private set; }

        private void ShowHobbyFilteredMallShops(FilterOption filterOption)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var listViewModel = new MallShopListViewModel(filterOption);
                await listViewModel.OnLoad();
                // The pop must come first so that the last page in the stack is the page beneath
                // the filter, which then receives the new binding context.
                await App.Instance.PopViewAsync();
                ((NavigationPage)((MasterDetailPage)App.Instance.MainPage).Detail).Navigation.NavigationStack.Last().BindingContext = listViewModel;
            });
        }
    }
}
