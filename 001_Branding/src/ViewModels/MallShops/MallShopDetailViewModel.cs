/*
 * Shows one MallShop and offers a command that opens a web-site view for it. The command pushes
 * that view with a new MallShopWebSiteViewModel built from the same shop.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile.MallShops;

namespace Branding.ViewModels.MallShops
{
    public class MallShopDetailViewModel: ViewModelBase
    {
        /// <summary>
        /// Leaves MallShop and ShowMallShopPageCommand null, so the page command is only set up by
        /// the other constructor.
        /// </summary>
        public MallShopDetailViewModel()
        {
        }

        public MallShopDetailViewModel(MallShop mallShop)
        {
            MallShop = mallShop;
            ShowMallShopPageCommand = new RelayCommand(ShowMallShopPage);
        }
       

        public MallShop MallShop { get; private set; }

        public RelayCommand ShowMallShopPageCommand { get; private set; }

        private void ShowMallShopPage()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                var mallFlipView = new Views.MallShops.MallShopWebSiteView
                {
                    BindingContext = new MallShopWebSiteViewModel(MallShop)
                };
                await App.Instance.PushViewAsync(mallFlipView);
            });
        }
    }
}
