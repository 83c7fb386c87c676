using Branding.Configuration;
using Branding.Models;
using Branding.Resources;
using Branding.ViewModels;
using Branding.ViewModels.Games;
using Branding.ViewModels.News;
using Branding.ViewModels.Receipts;
using Branding.Views;
using Branding.Views.Games;
using Branding.Views.News;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dordatro.Mobile;
using Dordatro.Mobile.Games;
using Dordatro.Mobile.Loyalty;
using Dordatro.Mobile.MallShops;
using Xamarin.Forms;

namespace Branding.ViewModels
{
    /// <summary>
    /// The model used for the HomeView
    /// </summary>
    public class HomeViewModel : ViewModelBase, ILoadableViewModel
    {
        /// <summary>
        /// An item whose Name equals this key stands for the "new voucher" entry. Tapping it opens
        /// the offer list instead of a voucher or offer page.
        /// </summary>
        private const string NewVoucherKey = "NEWVOUCHER";

        /// <summary>
        /// Initializes a new instance of the HomeViewModel class
        /// </summary>
        public HomeViewModel()
        {

            // Defaults before the first load. Vouchers start visible and the other sections start
            // hidden until the load decides otherwise.
            DisplayOffers = false;
            DisplayVouchers = true;
            DisplayAdvantages = false;
            DisplayInStore = false;
            ShowHelpSection = false;

            ShowHistoryCommand = new RelayCommand(ShowHistory);
            ShowOffersCommand = new RelayCommand(ShowOffers);
            ShowVouchersCommand = new RelayCommand(ShowVouchers);
            ShowGameListCommand = new RelayCommand(ShowGameList);
            ShowAdvantagesCommand = new RelayCommand(ShowAdvantages);
            
            TakeSelfieCommand = new RelayCommand(TakeSelfie);
            CheckInCommand = new RelayCommand(CheckIn);
            ScanReceiptCommand = new RelayCommand(ScanReceipt);

            OfferTappedCommand = new RelayCommand<Offer>(OfferTapped);
            AdvantageTappedCommand = new RelayCommand<Rule>(AdvantageTapped);
            VoucherTappedCommand = new RelayCommand<LoyaltyProgramItemBase>(VoucherTapped);
            GameTappedCommand = new RelayCommand<GameWrapper>(GameTapped);

            HomeShortcuts = new ObservableCollection<HomeShortcut>();
            // This command and the one on each shortcut row both route to ShortcutTapped.
            ShortcutCommand = new RelayCommand<string>(ShortcutTapped);

            NewsItemTappedCommand = new RelayCommand<Dordatro.Mobile.MallShops.News>(NewItemTapped);
            ShowNewsListCommand = new RelayCommand(ShowNewsList);
        }

        /// <summary>
        /// Gets the name of the person's smallest unit (e.g. points, titles, etc.)
        /// </summary>
        public string UnitLabel { get; private set; }

        /// <summary>
        /// Gets the number of points / titles / etc. this person has
        /// </summary>
        public string CountUnits { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the list of offers should be displayed
        /// </summary>
        public bool DisplayOffers { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the list of advantages should be displayed
        /// </summary>
        public bool DisplayAdvantages { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the list of vouchers should be displayed
        /// </summary>
        public bool DisplayVouchers { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the in-store section should be displayed
        /// </summary>
        public bool DisplayInStore { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the "Do you know" section should be displayed
        /// </summary>
        public bool ShowHelpSection { get; private set; }

        /// <summary>
        /// Gets the key offers
        /// </summary>
        public IEnumerable<Offer> Offers { get; private set; }

        /// <summary>
        /// Gets the key vouchers
        /// </summary>
        public IEnumerable<LoyaltyProgramItemBase> Vouchers { get; private set; }

        /// <summary>
        /// Gets the key rules
        /// </summary>
        public IEnumerable<Rule> Rules { get; private set; }

        /// <summary>
        /// Gets the key games
        /// </summary>
        public IEnumerable<GameWrapper> Games { get; private set; }
        
        /// <summary>
        /// Gets the key news
        /// </summary>
        public IEnumerable<Dordatro.Mobile.MallShops.News> News { get; private set; }

        /// <summary>
        /// Gets the key home shortcuts
        /// </summary>
        public ObservableCollection<HomeShortcut> HomeShortcuts { get; private set; }

        /// <summary>
        /// Gets the command used for showing the point history
        /// </summary>
        public RelayCommand ShowHistoryCommand { get; private set; }

        /// <summary>
        /// Gets the command used for showing the offer list
        /// </summary>
        public RelayCommand ShowOffersCommand { get; private set; }

        /// <summary>
        /// Gets the command used for showing the voucher list
        /// </summary>
        public RelayCommand ShowVouchersCommand { get; private set; }

        /// <summary>
        /// Gets the command used for showing the game list
        /// </summary>
        public RelayCommand ShowGameListCommand { get; private set; }

        /// <summary>
        /// Gets the command used for showing the advantage list
        /// </summary>
        public RelayCommand ShowAdvantagesCommand { get; private set; }

        /// <summary>
        /// Gets the command used for TakingSelfie
        /// </summary>
        public RelayCommand TakeSelfieCommand { get; private set; }
        
        /// <summary>
        /// Gets the command used for checking in
        /// </summary>
        public RelayCommand CheckInCommand { get; private set; }

        /// <summary>
        /// Gets the command used for scanning receipts
        /// </summary>
        public RelayCommand ScanReceiptCommand { get; private set; }

        /// <summary>
        /// Gets the command called when an offer is tapped
        /// </summary>
        public RelayCommand<Dordatro.Mobile.Loyalty.Offer> OfferTappedCommand { get; private set; }
        
        /// <summary>
        /// Gets the command called when a voucher is tapped
        /// </summary>
        public RelayCommand<LoyaltyProgramItemBase> VoucherTappedCommand { get; private set; }

        /// <summary>
        /// Gets the command called when a game is tapped
        /// </summary>
        public RelayCommand<GameWrapper> GameTappedCommand { get; private set; }

        /// <summary>
        /// Gets the command called when an advantage is tapped
        /// </summary>
        public RelayCommand<Rule> AdvantageTappedCommand { get; private set; }

        /// <summary>
        /// Gets the command called when a home view shortcut is tapped
        /// </summary>
        public RelayCommand<string> ShortcutCommand { get; private set; }

        /// <summary>
        /// Gets the command called when a news item is tapped
        /// </summary>
        public RelayCommand<Dordatro.Mobile.MallShops.News> NewsItemTappedCommand { get; private set; }

        /// <summary>
        /// Gets the command called when the user wants to see the news list
        /// </summary>
        public RelayCommand ShowNewsListCommand { get; private set; }

        /// <summary>
        /// Gets the title of the page
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Called when the home page has its loading stage
        /// </summary>
        /// <returns>Awaitable task</returns>
        public async Task OnLoad()
        {
            // The configuration is read again on every load, so the title follows the current
            // application name.
            var config = DependencyService.Get<IConfigurationReader>().ReadConfiguration();

            //Set the page's title
            Title = config.ApplicationName;
            RaisePropertyChanged("Title");

            //Clear existing shortcuts
            HomeShortcuts.Clear();

            //Creates a list of the shortcuts
            var shortcuts = new List<HomeShortcutTmp>();

            //Add the receipt button if enabled
            if (App.Instance.CheckIfFeatureIsAllowed("allowReceiptsScan"))
            {
                // The Tag strings here must match the case labels in ShortcutTapped exactly, or
                // the button does nothing.
                shortcuts.Add(new HomeShortcutTmp { Value = "shortcuts_receipt_icon.png", Label = "Ajouter un ticket", Tag = "Receipt" });
            }

            //Always add the card button
            shortcuts.Add(new HomeShortcutTmp { Value = "shortcuts_card_icon.png", Label = "Voir ma carte", Tag = "Card" });

            //Add the selfie button if enabled
            if (App.Instance.CheckIfFeatureIsAllowed("allowSelfie"))
            {
                shortcuts.Add(new HomeShortcutTmp { Value = "shortcuts_selfie_icon.png", Label = "Prendre un selfie", Tag = "Selfie" });
            }

            //Add the checkin button if enabled
            if (App.Instance.CheckIfFeatureIsAllowed("allowCheckin"))
            {
                shortcuts.Add(new HomeShortcutTmp { Value = "shortcuts_checkin_icon.png", Label = "Signaler ma présence", Tag = "Checkin" });
            }

            // Shortcuts are packed two per row. This holds the row still waiting for its second
            // slot, or null when the next shortcut must start a new row. With an odd count the
            // last row only has slot 1 filled. For example, receipt, card and selfie give row 1 =
            // receipt + card and row 2 = selfie with slot 2 left empty.
            HomeShortcut oneShortcut = null;

            //Build the UI list of shortcuts
            foreach (var shortcut in shortcuts)
            {
                //Create one shortcut entry
                if (oneShortcut == null)
                {
                    oneShortcut = new HomeShortcut();
                    // Each row gets its own command. Both of its slots pass their Tag to
                    // ShortcutTapped, which picks the action.
                    oneShortcut.ShortcutCommand = new RelayCommand<string>(ShortcutTapped);
                    HomeShortcuts.Add(oneShortcut);
                    oneShortcut.Label1 = shortcut.Label;
                    oneShortcut.Value1 = shortcut.Value;
                    oneShortcut.Tag1 = shortcut.Tag;
                }
                //Add a second shortcut into the existing entry
                else
                {
                    oneShortcut.Label2 = shortcut.Label;
                    oneShortcut.Value2 = shortcut.Value;
                    oneShortcut.Tag2 = shortcut.Tag;
                    // Resetting to null makes the next shortcut open a new row.
                    oneShortcut = null;
                }

            }

            //Setup the instore section
            DisplayInStore = App.Instance.CheckIfFeatureIsAllowed("allowSelfie") && App.Instance.CheckIfFeatureIsAllowed("allowCheckin");
            RaisePropertyChanged("DisplayInStore");

            //Get all the Rules
            var service = new EndUserLoyaltyService(Dordatro.Mobile.Configuration.Instance.LoyaltyUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);

            // The person is refreshed before the checks below, so points, money and the program
            // type reflect the server and not a cached copy.
            await App.Instance.PersonManager.RefreshPerson();

            // Without a person, a loyalty program and loyalty data, nothing below runs. Rules,
            // offers, vouchers, games and news then keep whatever they held before (null on first
            // load), and the display flags keep their previous values.
            if (App.Instance.PersonManager.Person != null && App.Instance.PersonManager.LoyaltyProgram != null
                && App.Instance.PersonManager.Person.Loyalty != null)
            {
                //Get all the rules. If there are none, hide the help section. Otherwise, only take the first 5
                var rules = await service.GetRules();
                // Only the first five rules are exposed. The help section depends on the full
                // list, so a single rule is enough to show it and an empty list hides it.
                Rules = rules.Take(5);
                RaisePropertyChanged("Rules");
                ShowHelpSection = rules.Count() != 0;
                RaisePropertyChanged("ShowHelpSection");
            
                // Points programs show a point balance and the cheapest offers. Any other unit
                // type shows a money balance and the advantages section instead.
                if (App.Instance.PersonManager.LoyaltyProgram.UnitType == LoyaltyUnitType.Points)
                {
                    //Get the counted units
                    CountUnits = App.Instance.PersonManager.Person.Loyalty.Points.ToString("F0");
                    UnitLabel = AppResources.Points;

                    // Offers are only fetched in points mode. Offers stays null in money mode,
                    // which later stops offers from being mixed into the voucher list.
                    var offers = await service.GetOffers();
                    // Cheapest first by minimum points, keeping five. A member therefore sees the
                    // offers they are closest to affording.
                    offers = offers
                        .OrderBy(o => o.Converter.MinimumPoint)
                        .Take(5);
                    Offers = offers;
                    RaisePropertyChanged("Offers");
                    DisplayOffers = true;
                }
                else
                {
                    // C2 formats as currency with two decimals using the current culture's symbol
                    // and separators.
                    CountUnits = App.Instance.PersonManager.Person.Loyalty.Money.ToString("C2");
                    UnitLabel = AppResources.YourMoney;
                    DisplayAdvantages = true;
                }
                // These notifications are raised in both branches because each branch sets a
                // different flag. DisplayOffers and DisplayAdvantages are only ever set to true
                // here, never back to false.
                RaisePropertyChanged("CountUnits");
                RaisePropertyChanged("UnitLabel");
                RaisePropertyChanged("DisplayAdvantages");
                RaisePropertyChanged("DisplayOffers");

                //Get all the vouchers
                var vouchers = await service.GetAvailableVouchers();

                // Only available or claimed vouchers are kept, and at most five of them. Any other
                // status is not shown on the home page.
                var vouchersToBeAdded = new List<LoyaltyProgramItemBase>(vouchers
                    .Where(v => v.Status == VoucherStatus.Available || v.Status == VoucherStatus.Claimed)
                    .Take(5));

                //If there are less than 5 vouchers but offers are also in the list, add some offers to the list
                if (vouchersToBeAdded.Count < 5 && Offers != null)
                {
                    // Offers fill the free slots so the list reaches five items. For example, 2
                    // vouchers leave room for 3 offers. With five or more vouchers, no offers are
                    // added.
                    vouchersToBeAdded.AddRange(Offers.Take(5 - vouchersToBeAdded.Count));
                }

                Vouchers = vouchersToBeAdded;
                RaisePropertyChanged("Vouchers");

                //Only show the voucher section if there are some vouchers / offers
                DisplayVouchers = !(Vouchers.Count() == 0 && App.Instance.PersonManager.LoyaltyProgram.UnitType == LoyaltyUnitType.Money);
                RaisePropertyChanged("DisplayVouchers");

                //Get all the games
                var gameViewModel = new GameListViewModel();
                // Games come from a separate list view model, so the home page shows the same set
                // as the game list page.
                await gameViewModel.LoadGames();
                Games = gameViewModel.Games;
                RaisePropertyChanged("Games");

                //Get the latest news
                var mallShopService = new EndUserMallShopsService(Dordatro.Mobile.Configuration.Instance.MallShopsUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);
                var allNews = await mallShopService.GetNewsWithMallShopsNames();
                // Only the first five news items are kept, in the order the service returns them.
                News = allNews.Take(5);
                RaisePropertyChanged("News");
            }
        }

        /// <summary>
        /// Shows the point history view
        /// </summary>
        private async void ShowHistory()
        {
            var view = new MoneyHistoryView();            
            await App.Instance.PushViewAsync(view);
        }

        /// <summary>
        /// Shows the offer list view
        /// </summary>
        private async void ShowOffers()
        {
            var view = new OfferListView();
            await App.Instance.PushViewAsync(view);            
        }

        /// <summary>
        /// Shows the voucher list view
        /// </summary>
        private async void ShowVouchers()
        {            
            var view = new VouchersView();
            await App.Instance.PushViewAsync(view);
        }

        /// <summary>
        /// Shows the game list view
        /// </summary>
        private async void ShowGameList()
        {
            var view = new GameListView();
            await App.Instance.PushViewAsync(view);
        }

        /// <summary>
        /// Shows the advantage list view
        /// </summary>
        private async void ShowAdvantages()
        {
            var view = new AdvantagesView();
            await App.Instance.PushViewAsync(view);
        }

        /// <summary>
        /// Take a selfie
        /// </summary>
        private void TakeSelfie()
        {
            // A fresh selfie view model is created only to run its command. The home page keeps no
            // reference to it.
            var selfieViewModel = new SelfieViewModel();
            selfieViewModel.TakeSelfieCommand.Execute(null);
        }

        /// <summary>
        /// Checks in
        /// </summary>
        private void CheckIn()
        {
            // Same pattern as the selfie: a throwaway view model runs its own check-in command.
            var checkInViewModel = new CheckinViewModel();
            checkInViewModel.CheckinCommand.Execute(null);
        }

        /// <summary>
        /// Scan a receipt
        /// </summary>
        private void ScanReceipt()
        {
            // Same pattern: the receipt view model's command starts a new receipt.
            var scanReceiptModel = new ScanReceiptViewModel();
            scanReceiptModel.NewReceiptCommand.Execute(null);
        }

        /// <summary>
        /// Called when an offer is tapped
        /// </summary>
        /// <param name="offer">The offer that was tapped</param>
        private async void OfferTapped(Offer offer)
        {
            // The tapped offer is handed to the create-voucher page, so a voucher is created from
            // that offer.
            var view = new CreateVoucherView
            {
                BindingContext = new CreateVoucherViewModel(offer)
            };
            await App.Instance.PushViewAsync(view);
        }
        
        /// <summary>
        /// Called when a voucher is tapped
        /// </summary>
        /// <param name="voucher">The voucher or offer that was tapped</param>
        private async void VoucherTapped(LoyaltyProgramItemBase voucher)
        {
            //Shows the list of offer in case the new entry button was tapped
            if (NewVoucherKey.Equals(voucher.Name))
            {
                var view = new OfferListView();
                await App.Instance.PushViewAsync(view);

                return;
            }

            //Either shows the use voucher view or the create voucher view based on the type
            if (voucher is Voucher)
            {
                var view = new UseVoucherView
                {
                    BindingContext = new UseVoucherViewModel { Voucher = (Voucher)voucher }
                };
                await App.Instance.PushViewAsync(view);
            }
            else
            {
                var view = new CreateVoucherView
                {
                    BindingContext = new CreateVoucherViewModel((Offer)voucher)
                };
                await App.Instance.PushViewAsync(view);
            }
        }

        /// <summary>
        /// Called when the user taps on a game avatar
        /// </summary>
        /// <param name="game">The game wrapper that was tapped</param>
        private async void GameTapped(GameWrapper game)
        {
            var gameService = new EndUserGamesService(Dordatro.Mobile.Configuration.Instance.GamesUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);
            // Session registrations are fetched on every tap, so the game page gets current
            // sessions rather than ones cached when the home page loaded.
            var sessions = await gameService.GetSessionRegistrations();
            var view = new GameView
            {
                BindingContext = new GameViewModel(game, sessions)
            };
            await App.Instance.PushViewAsync(view);
        }

        /// <summary>
        /// Called when an advantage is tapped
        /// </summary>
        /// <param name="rule">The rule that was tapped</param>
        private async void AdvantageTapped(Rule rule)
        {
            var view = new AdvantageView
            {
                BindingContext = new AdvantageViewModel(rule)
            };
            await App.Instance.PushViewAsync(view);
        }
        
        /// <summary>
        /// Called when a shortcut is tapped
        /// </summary>
        /// <param name="parameter">The tag used to know which page to direct the user to</param>
        private async void ShortcutTapped(string parameter)
        {
            //Run the action matching the tapped shortcut
            switch (parameter)
            {
                // The case labels must match the Tag values set in OnLoad. An unknown tag falls
                // through and does nothing.
                case "Selfie":
                    TakeSelfie();
                    break;
                case "Checkin":
                    CheckIn();
                    break;
                case "Receipt":
                    ScanReceipt();
                    break;
                case "Card":
                    // Only the card is awaited here. The other actions run their own commands
                    // synchronously from this handler.
                    await ShowCard();
                    break;
            }
        }

        /// <summary>
        /// Shows the user's card
        /// </summary>
        private async Task ShowCard()
        {
            var view = new CardView();            
            await App.Instance.PushViewAsync(view);            
        }

        /// <summary>
        /// Called when a news item is tapped
        /// </summary>
        /// <param name="news">The news item that was tapped</param>
        private async void NewItemTapped(Dordatro.Mobile.MallShops.News news)
        {
            //Navigate to the detail view
            var viewModel = new NewsDetailViewModel(news);
            var view = new NewsDetailView
            {
                BindingContext = viewModel
            };
            await App.Instance.PushViewAsync(view);
        }

        /// <summary>
        /// Shows the news list
        /// </summary>
        private async void ShowNewsList()
        {
            var view = new NewsListView();            
            await App.Instance.PushViewAsync(view);      
        }

        /// <summary>
        /// Local helper class to hold information about a home view shortcut
        /// </summary>
        private class HomeShortcutTmp
        {
            /// <summary>
            /// Gets or sets the asset to be used
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Gets or sets the label to be displayed
            /// </summary>
            public string Label { get; set; }

            /// <summary>
            /// Gets or sets the tag to know in which action the shortcut should proceed to
            /// </summary>
            public string Tag { get; set; }
        }
    }
}
