/*
 * Shows the signed-in person's loyalty points and the loyalty service's offers as a bindable list.
 * Offers are ordered by minimum points and coloured green when the current points reach that
 * minimum, red otherwise. OnLoad fills every bound value and rebuilds Offers on each call.
 * CreateVoucherCommand opens a voucher-creation view for the chosen offer.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branding.Resources;
using Dordatro.Mobile;
using Dordatro.Mobile.Loyalty;
using Xamarin.Forms;
using Branding.Views;
using Branding.Models;

namespace Branding.ViewModels
{
    using Configuration = Dordatro.Mobile.Configuration;
    public class OfferListViewModel : ViewModelBase, ILoadableViewModel
    {
        private double countPoints;
        private string subTitle;
        private EndUserLoyaltyService endUserLoyaltyService;

        public OfferListViewModel()
        {
            Offers = new ObservableCollection<ItemWrapper<Offer>>();

            CreateVoucherCommand = new RelayCommand<ItemWrapper<Offer>>(CreateVoucher);
        }

        public double CountPoints
        {
            get { return countPoints; }
            private set
            {
                Set(ref countPoints, value, "CountPoints");
            }
        }

        public string SubTitle
        {
            get { return subTitle; }
            private set
            {
                Set(ref subTitle, value, "SubTitle");
            }
        }

        public string UnitLabel
        {
            get;
            private set;
        }

        public ObservableCollection<ItemWrapper<Offer>> Offers
        {
            get; set;
        }

        public RelayCommand<ItemWrapper<Offer>> CreateVoucherCommand
        {
            get;
            private set;
        }

        public async Task OnLoad()
        {
            // Must run before the loop below, which compares each offer against the countPoints
            // field set here.
            CountPoints = App.Instance.PersonManager.Person.Loyalty.Points;
            SubTitle = string.Format(AppResources.CreateVoucherSubTitle, CountPoints);
            UnitLabel = AppResources.Points;

            endUserLoyaltyService = new EndUserLoyaltyService(Configuration.Instance.LoyaltyUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);

            var offers = await endUserLoyaltyService.GetOffers();
            // Lowest minimum comes first; offers needing 500, 100 and 300 points are listed as
            // 100, 300, 500.
            var sortedOffers = offers.OrderBy(o => o.Converter.MinimumPoint);

            // Clearing before refilling keeps a repeated load from duplicating entries.
            Offers.Clear();

            foreach (var offer in sortedOffers)
            {
                var itemWrapper = new ItemWrapper<Offer> { Item = offer };

                // The comparison is inclusive: with 300 points, offers needing 100 or 300 are
                // green and one needing 500 is red.
                if (offer.Converter.MinimumPoint <= countPoints)
                {
                    itemWrapper.Color = Color.Green;
                }
                else
                {
                    itemWrapper.Color = Color.Red;
                }

                Offers.Add(itemWrapper);
            }

            // UnitLabel's setter raises no notification, so bindings learn of its new value only
            // through this call.
            RaisePropertyChanged("UnitLabel");
        }

        private void CreateVoucher(ItemWrapper<Offer> offer)
        {
            // The new view model receives the wrapped Offer, not the wrapper with its colour.
            Device.BeginInvokeOnMainThread(async () => await App.Instance.PushViewAsync(new CreateVoucherView { BindingContext = new CreateVoucherViewModel(offer.Item) }));
        }
    }
}
