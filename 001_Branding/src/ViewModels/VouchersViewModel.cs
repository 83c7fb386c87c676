namespace Branding.ViewModels
{
    using Configuration = Dordatro.Mobile.Configuration;
    using Branding.Models;
    using Branding.Views;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Collections.ObjectModel;
    using Dordatro.Mobile;
    using Dordatro.Mobile.Loyalty;

    public class VouchersViewModel : ViewModelBase
    {
        /// <summary>
        /// The loyalty service used to fetch vouchers.
        /// </summary>
        private EndUserLoyaltyService loyaltyService;

        public VouchersViewModel()
        {
            // Empty collections give bindings non-null lists before LoadVouchers has run.
            this.Offers = new ObservableCollection<Offer>();
            this.UsedVouchers = new ObservableCollection<ItemWrapper<Voucher>>();
            this.AvailableVouchers = new ObservableCollection<ItemWrapper<Voucher>>();
            this.ExpiredVouchers = new ObservableCollection<ItemWrapper<Voucher>>();
            this.UseVoucherCommand = new RelayCommand<ItemWrapper<Voucher>>(this.UseVoucher);
            this.CreateVoucherCommand = new RelayCommand(this.CreateVoucher);
        }

        public ObservableCollection<Offer> Offers { get; private set; }
        public ObservableCollection<ItemWrapper<Voucher>> AvailableVouchers { get; private set; }
        public ObservableCollection<ItemWrapper<Voucher>> UsedVouchers { get; private set; }
        public ObservableCollection<ItemWrapper<Voucher>> ExpiredVouchers { get; private set; }
        public ICommand UseVoucherCommand { get; private set; }
        public ICommand CreateVoucherCommand { get; private set; }
        private bool wasAlreadyRedirected;

        /// <summary>
        /// Fetches the vouchers from the backend. This should be called explicitly rather than from the constructor since we need it to happen asynchronously.
        /// </summary>
        public async Task LoadVouchers()
        {
            this.loyaltyService = new EndUserLoyaltyService(Configuration.Instance.LoyaltyUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);

            // Stays empty unless the network delegate runs, so the lists below are then built
            // empty and the empty-list redirect further down can fire.
            IEnumerable<Voucher> vouchers = Enumerable.Empty<Voucher>();

            await NetworkManager.ExecuteNetworkOperationIfPossible(async () =>
            {
                vouchers = await this.loyaltyService.GetAvailableVouchers();
            });

            // Redeemed vouchers are listed with available ones and keep the redeem button and
            // command. Statuses other than the four listed here land in no list.
            this.AvailableVouchers = new ObservableCollection<ItemWrapper<Voucher>>(vouchers.Where(v => v.Status == VoucherStatus.Available || v.Status == VoucherStatus.Redeemed).Select(v => new ItemWrapper<Voucher>() { Item = v, IsCreateVoucherButtonVisible = true, CreateVoucherCommand = new RelayCommand<ItemWrapper<Voucher>>(this.UseVoucher) }));
            // Used and expired entries hide the button and carry no command.
            this.UsedVouchers = new ObservableCollection<ItemWrapper<Voucher>>(vouchers.Where(v => v.Status == VoucherStatus.Used).Select(v => new ItemWrapper<Voucher>() { Item = v, IsCreateVoucherButtonVisible = false }));
            this.ExpiredVouchers = new ObservableCollection<ItemWrapper<Voucher>>(vouchers.Where(v => v.Status == VoucherStatus.Expired).Select(v => new ItemWrapper<Voucher>() { Item = v, IsCreateVoucherButtonVisible = false }));
            // The collections are replaced rather than filled in place, so bindings only see the
            // new instances after these notifications.
            this.RaisePropertyChanged(nameof(this.AvailableVouchers));
            this.RaisePropertyChanged(nameof(this.ExpiredVouchers));
            this.RaisePropertyChanged(nameof(this.UsedVouchers));

            // Only when all three lists are empty. The flag limits the redirect to one per view
            // model instance, even if LoadVouchers runs again after returning from the offer list.
            if (this.AvailableVouchers.Count == 0 && this.ExpiredVouchers.Count == 0 && this.UsedVouchers.Count == 0 && !this.wasAlreadyRedirected)
            {
                // Set before the push, so a reload while the offer list opens cannot redirect a
                // second time.
                this.wasAlreadyRedirected = true;
                this.CreateVoucher();
            }
        }

        /// <summary>
        /// Redirect user to the UseVoucher page. Even though this isn't really an async void method it's probably best to keep it as such and never await it (no point in waiting)
        /// </summary>
        /// <param name="voucher">The wrapped voucher.</param>
        private async void UseVoucher(ItemWrapper<Voucher> voucher)
        {
            await App.Instance.PushViewAsync(new UseVoucherView(voucher.Item));
        }

        private async void CreateVoucher()
        {
            await App.Instance.PushViewAsync(new OfferListView());
        }

        /// <summary>
        /// Wraps a voucher inside a "ItemWrapper" which is used for binding.
        /// </summary>
        /// <param name="v">The voucher.</param>
        /// <returns>The wrapped voucher.</returns>
        private ItemWrapper<Voucher> Clone(Voucher v)
        {
            return new ItemWrapper<Voucher>()
            {
                Item = v,
                IsCreateVoucherButtonVisible = true,
                CreateVoucherCommand = new RelayCommand<ItemWrapper<Voucher>>(this.UseVoucher)
            };
        }
    }
}
