/*
 * Loads loyalty rules and usable vouchers from the loyalty service into two lists that the view
 * binds to read-only, and turns taps on their items into navigation to a detail page or a
 * voucher-use page. Each list is a private observable collection that OnLoad fills, wrapped once
 * in the constructor by a read-only collection, so the view sees additions without the public
 * property ever being replaced. OnLoad clears both lists first, so calling it again reloads them
 * instead of appending duplicates.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using Dordatro.Mobile.Loyalty;
using Branding.Models;
using Branding.Views;
using System;

namespace Branding.ViewModels
{
    public class AdvantagesViewModel : ViewModelBase, ILoadableViewModel
    {
        public AdvantagesViewModel()
        {
            ShowAdvantageCommand = new RelayCommand<ItemWrapper<Rule>>(ShowAdvantage);

            UseVoucherCommand = new RelayCommand<ItemWrapper<Voucher>>(UseVoucher);

            loyaltyProgramOffers = new ObservableCollection<ItemWrapper<Rule>>();
            LoyaltyProgramOffers = new ReadOnlyObservableCollection<ItemWrapper<Rule>>(loyaltyProgramOffers);

            myOffers = new ObservableCollection<ItemWrapper<Voucher>>();
            MyOffers = new ReadOnlyObservableCollection<ItemWrapper<Voucher>>(myOffers);
        }

        public ReadOnlyObservableCollection<ItemWrapper<Rule>> LoyaltyProgramOffers { get; private set; }
        private ObservableCollection<ItemWrapper<Rule>> loyaltyProgramOffers;

        public ReadOnlyObservableCollection<ItemWrapper<Voucher>> MyOffers { get; private set; }
        private ObservableCollection<ItemWrapper<Voucher>> myOffers;

        public RelayCommand<ItemWrapper<Rule>> ShowAdvantageCommand { get; private set; }

        public RelayCommand<ItemWrapper<Voucher>> UseVoucherCommand { get; private set; }

        public async Task OnLoad()
        {
            loyaltyProgramOffers.Clear();

            myOffers.Clear();

            var loyaltyService = new EndUserLoyaltyService(Dordatro.Mobile.Configuration.Instance.LoyaltyUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);

            foreach (var reward in await loyaltyService.GetRules())
                loyaltyProgramOffers.Add(new ItemWrapper<Rule>
                {
                    Item = reward
                });

            // Only vouchers whose status is Created or Activated are kept. Each wrapper gets its
            // own command bound to UseVoucher, so a button inside the item opens the same page as
            // UseVoucherCommand.
            foreach (var voucher in (await loyaltyService.GetAvailableVouchers()).Where(v => v.Status == VoucherStatus.Created || v.Status == VoucherStatus.Activated))
                myOffers.Add(new ItemWrapper<Voucher>()
                {
                    Item = voucher,
                    IsCreateVoucherButtonVisible = true,
                    CreateVoucherCommand = new RelayCommand<ItemWrapper<Voucher>>(UseVoucher),
                });
        }

        /// <summary>
        /// The method is async void because RelayCommand takes a void action. It pushes a page
        /// bound to a new AdvantageViewModel built from the wrapped rule.
        /// </summary>
        private async void ShowAdvantage(ItemWrapper<Rule> rule)
        {
            await App.Instance.PushViewAsync(new AdvantageView
            {
                BindingContext = new AdvantageViewModel(rule.Item)
            });
        }

        private async void UseVoucher(ItemWrapper<Voucher> voucher)
        {
            await App.Instance.PushViewAsync(new UseVoucherView(voucher.Item));
        }
    }
}
