/*
 * Sets up the app object and its navigation, and applies the brand's configuration. The
 * constructor stores the instance, loads the XAML resources, swaps in the item templates, starts
 * reporting, shows a blank page, then calls PreLoad and Initialization in that order. ConfigureApp
 * must run before any back-end service is made, because it builds the shared token provider and
 * services from the configured addresses. Feature checks read FeaturesFlipping by name, and the
 * navigation and sign-in methods pass straight to the class's own helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Branding.Configuration;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Dordatro.Mobile;
using Dordatro.Mobile.Common;
using Dordatro.Mobile.CustomerMaster;
using Dordatro.Mobile.Loyalty;
using Dordatro.Mobile.Mobile;
using Dordatro.Mobile.Services.AppCenter;
using Dordatro.Mobile.Services.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace Branding
{
	public partial class App : Application
	{
        #region Properties

        public static Action RefreshTextStyleHandler { get; set; }

		public const string ContentPageStyle = "ContentPageStyle";

        private const string FeatureFlippingFileName = "featureflipping";

        public static App Instance { get; private set; }

        public string ApplicationName { get; private set; }

        /// <summary>The signed-in member's tokens; null while the user is a guest.</summary>
        public IAuthenticationProvider AuthenticationProvider { get; set; }

        /// <summary>The app's own client-credentials tokens, for the calls a guest may make.</summary>
        public IAuthenticationProvider SDKAuthenticationProvider { get; private set; }

        public LoyaltyService SDKLoyaltyService { get; private set; }

        public CustomerMasterService SDKCustomerMasterService { get; private set; }

        public IPerformanceCollector PerformanceCollector { get; private set; }

        public PersonManager PersonManager { get; set; }

        public IEnumerable<ParameterValue> FeaturesFlipping { get; set; }

        #endregion Properties

        #region Constructor and Destructor

        public App()
        {
            // Set before anything else, so code reached from the rest of the constructor can find
            // the app through Instance.
            Instance = this;

            InitializeComponent();

            // App.xaml's list templates bind another data model; these builders bind the app's items.
            Resources["OfferTemplate"] = new DataTemplate(CreateItemCardCell);
            // A single DataTemplate object serves all three voucher keys, because the chained
            // assignment stores the same instance under each key.
            Resources["ActualVoucherTemplate"] = Resources["UsedVoucherTemplate"] = Resources["ExpiredVoucherTemplate"] = new DataTemplate(LoadDataTemplate);

            AppCenter.Initialize();

            // This placeholder means MainPage is never null when PreLoad's error path calls
            // DisplayAlert on it.
            MainPage = new NavigationPage(new ContentPage());

            // PreLoad is async void, so the constructor does not wait for it. It runs until its
            // first await, and then Initialization starts.
            PreLoad();

            Initialization();
        }

        #endregion Constructor and Destructor

        #region Methods

        /// <summary>
        /// The name is matched ignoring case: "Donations" finds a flag named "donations". The
        /// result is true only when the flag's Value is the boolean true. A null list, a missing
        /// name, false, or a non-boolean value such as the string "true" all give false.
        /// </summary>
        public bool CheckIfFeatureIsAllowed(string featureName)
        {
            var feature = FeaturesFlipping?.FirstOrDefault(f => string.Equals(f.Name, featureName, StringComparison.OrdinalIgnoreCase));
            return feature?.Value is bool allowed && allowed;
        }

        public void SetRootPage(Page page) => MainPage = page;

        /// <summary>A link to the app: "charities/{id}", from the programme's page of charities, opens that charity.</summary>
        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            // For a link ending in "charities/42", Host is "charities" and Segments is ["/",
            // "42"]. Segments[1] is trimmed of '/', so "charities/42/" also yields "42". A link
            // with no id is ignored.
            if (uri.Host == "charities" && uri.Segments.Length > 1)
                await PushViewAsync(new Views.Donations.CharityView { BindingContext = new ViewModels.Donations.CharityViewModel(uri.Segments[1].Trim('/')) });
        }

        public Task PushViewAsync(Page page) => CreateRootNavigationPage(page);

        public Task PopViewAsync() => PopNavigation();

        public Task PopToRootAsync() => PopToRoot();

        public Task OnUserConnecting(IAuthenticationProvider endUserAuthenticationProvider, bool isLoggedWithExternalProvider = false) =>
            ConfigureRefreshTokenProvider(endUserAuthenticationProvider, isLoggedWithExternalProvider);

        public Task OnUserDisconnecting() => HandleDisconnect();

        /// <summary>
        /// Applies config.json: the back end's address and client, the brand's colours, the
        /// reporting key; then makes the app's own token provider and services. Runs before any
        /// service is made, as every service keeps the address it was made with.
        /// </summary>
        private void ConfigureApp()
        {
            var configuration = DependencyService.Get<IConfigurationReader>().ReadConfiguration();
            var backEnd = Dordatro.Mobile.Configuration.Instance;
            // UseServer runs after SwitchToProd, so a ServerUrl in the file is the last address
            // applied.
            if (configuration.IsProd)
                backEnd.SwitchToProd();
            if (!string.IsNullOrEmpty(configuration.ServerUrl))
                backEnd.UseServer(configuration.ServerUrl);
            backEnd.ClientId = configuration.ClientId;
            backEnd.ClientSecret = configuration.ClientSecret;
            backEnd.Brand = configuration.Brand;
            ApplicationName = configuration.ApplicationName;
            // A colour missing from the file falls back to "#000000", which is black.
            foreach (var color in new Dictionary<string, string> { ["PrimaryColor"] = configuration.PrimaryColor, ["PrimaryColorText"] = configuration.PrimaryColorText, ["AccentColor"] = configuration.AccentColor })
                Resources[color.Key] = Color.FromHex(color.Value ?? "#000000");
            // Reporting starts with the file's key and enables both analytics and crash
            // collection.
            Microsoft.AppCenter.AppCenter.Start(configuration.MobileCenterKey, typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));

            PerformanceCollector = new NullPerformanceCollector();
            // The services below are built from backEnd's addresses as they stand after the
            // settings above. They all share this one client-credentials provider and the no-op
            // performance collector.
            SDKAuthenticationProvider = new OAuth2AuthenticationProvider(backEnd.OAuthUrl, backEnd.ClientId, backEnd.ClientSecret);
            SDKLoyaltyService = new LoyaltyService(backEnd.LoyaltyUrl, SDKAuthenticationProvider, PerformanceCollector);
            SDKCustomerMasterService = new CustomerMasterService(backEnd.CustomerMasterUrl, SDKAuthenticationProvider, PerformanceCollector);
        }

        private void ConfigureNetworkManager()
        {
            // The network manager receives a callback rather than the current connection state.
            NetworkManager.Configure(() => CrossConnectivity.Current.IsConnected);
        }

        private static async void PreLoad()
        {
            try
            {
                // Permission is requested in two cases: when geolocation is off, or when it is on
                // but no position comes back. Any exception in either path falls through to the
                // alert.
                if (!CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    await GeolocatorService.CheckAndRequestForLocationPermission();
                }
                else if (await CrossGeolocator.Current.GetPositionAsync() == null)
                {
                    await GeolocatorService.CheckAndRequestForLocationPermission();
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(
                    LocalizationService.Localize("Global_Activation_LocationRequired_Title"),
                    LocalizationService.Localize("Branding_Activation_LocationRequired"),
                    LocalizationService.Localize("Global_Button_OK"));
            }
        }

        #endregion Methods
    }
}
