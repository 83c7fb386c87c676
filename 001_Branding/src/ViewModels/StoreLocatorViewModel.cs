/*
 * Loads the brand's stores onto a map and a searchable list, and lets the user choose a preferred
 * store or get directions. OnLoad must run first because it stores the Map that the centering code
 * uses and fills both collections. Each store gets a pin, and each wrapper goes into storeList,
 * the master set, and into stores, the visible set behind the read-only Stores. Search rebuilds
 * the visible set from storeList. The selection flag lives on the shared wrapper objects, so it
 * stays correct across searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile.CustomerMaster;
using Xamarin.Forms.Maps;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Branding.Core;
using Branding.Resources;
using Acr.UserDialogs;
using Xamarin.Forms;
using System.Net;

namespace Branding.ViewModels
{
    public partial class StoreLocatorViewModel : ViewModelBase
    {
        #region Public Classes

        /// <summary>
        /// Pairs a store with the user's selection state. It is an ObservableObject so that a bound
        /// list row updates when IsSelected flips.
        /// </summary>
        public class StoreWithUserInformation : GalaSoft.MvvmLight.ObservableObject
        {
            #region Public Properties
            public Store Store { get; set; }

            private bool isSelected;
            public bool IsSelected { get { return isSelected; } set { Set(ref isSelected, value); } }

            #endregion
        }

        #endregion

        #region Private Fields

        private Map map;
        /// <summary>
        /// Backing store for Stores; the view model changes it, while views only see the read-only
        /// wrapper.
        /// </summary>
        private readonly ObservableCollection<StoreWithUserInformation> stores;

        #endregion

        #region Public Constructors

        public StoreLocatorViewModel()
        {
            storeList = new List<StoreWithUserInformation>();
            stores = new ObservableCollection<StoreWithUserInformation>();
            Stores = new ReadOnlyObservableCollection<StoreWithUserInformation>(stores);
            SetHasPreferedStoreCommand = new RelayCommand<StoreWithUserInformation>(SetHasPreferedStore);
            NavigateToAddressCommand = new RelayCommand<string>(NavigateToAddress);
            SearchCommand = new RelayCommand<string>(Search);
            CenterMapCommand = new RelayCommand(CenterMap);


        }
        #endregion

        #region Public Properties

        public ReadOnlyObservableCollection<StoreWithUserInformation> Stores { get; private set; }

        public RelayCommand<StoreWithUserInformation> SetHasPreferedStoreCommand { get; private set; }

        public RelayCommand<string> SearchCommand { get; private set; }

        public RelayCommand CenterMapCommand { get; private set; }

        public RelayCommand<string> NavigateToAddressCommand { get; private set; }


        #endregion

        #region Public Methods
        public async Task OnLoad(Map map)
        {
            if (map == null)
            {
                throw new ArgumentNullException(nameof(map));
            }

            this.map = map;

            // The permission result is not inspected; if location is refused, centering simply
            // leaves the map as it is.
            await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);

            // The person is refreshed before the comparison below so that the preferred store
            // shown matches the current server state.
            await App.Instance.PersonManager.RefreshPerson();

            var storeRersults = await App.Instance.SDKCustomerMasterService.GetStores();

            stores.Clear();
            foreach (var store in storeRersults)
            {
                var s = new StoreWithUserInformation { Store = store };
                // Stores are matched by reference code, so at most one wrapper per matching
                // reference starts out selected.
                if (App.Instance.PersonManager.Person.Store.StoreReferenceCode == store.Reference)
                {
                    s.IsSelected = true;
                }

                // Add to map                
                map.Pins.Add(new Pin
                {
                    Label = store.LastName,                     
                    Position = new Position(store.Latitude, store.Longitude),
                    Type = PinType.SavedPin
                });
                // Add to list
                stores.Add(s);
                storeList.Add(s);
            }                        

            // Centering runs after every pin is added, because the zoom radius is derived from the
            // pins.
            await CenterMapAsync();

            map.IsShowingUser = true;
        }



        #endregion

        #region Private Methods

        private async void SetHasPreferedStore(StoreWithUserInformation store)
        {
            if (store == null)
            {
                return;
            }

            UserDialogs.Instance.ShowLoading(AppResources.Saving);

            try
            {
                // The server call comes first, and the local selection moves only if it succeeds.
                // A failure leaves the old selection marked.
                await new Dordatro.Mobile.Loyalty.EndUserLoyaltyService(Dordatro.Mobile.Configuration.Instance.LoyaltyUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector)
                .SetStoreReference(Dordatro.Mobile.CustomerMaster.DordatroEventSource.Mobile, Dordatro.Mobile.Configuration.Instance.Brand, store.Store.Reference);

                // Clearing the previous selection before setting the new one keeps a single
                // selected store among the wrappers.
                var oldPreferedStore = storeList.FirstOrDefault(s => s.IsSelected);
                if (oldPreferedStore != null) oldPreferedStore.IsSelected = false;
                store.IsSelected = true;
            }
            catch (Exception)
            {
                UserDialogs.Instance.ShowError("An error occur when trying to set the prefered store");
            }

            // Runs on both paths, so the loading dialog is hidden after success and after an
            // error.
            UserDialogs.Instance.HideLoading();


        }

        private void Search(string term)
        {
            // Matches case-insensitively on either the store's LastName or its Reference. A null,
            // empty or whitespace term restores the full list. For example, "par" would match a
            // store whose LastName contains "Paris".
            var res = (!string.IsNullOrWhiteSpace(term)) ?
           storeList.Where(s => s.Store.LastName.ToLower().Contains(term.ToLower()) ||
                              s.Store.Reference.ToLower().Contains(term.ToLower())) : storeList;

            // The visible collection is cleared and refilled rather than replaced, so the Stores
            // wrapper and its bindings stay valid.
            stores.Clear();
            foreach (var elt in res)
                stores.Add(elt);
        }

        /// <summary>
        /// Async void adapter so CenterMapCommand can call the awaitable version.
        /// </summary>
        private async void CenterMap()
        {
            await CenterMapAsync();
        }

        private async Task CenterMapAsync()
        {
            // Without a position (location refused) the map stays where it is.
            try
            {
                var geolocator = Plugin.Geolocator.CrossGeolocator.Current;
                var position = await geolocator.GetPositionAsync();
                var userPosition = new Position(position.Latitude, position.Longitude);
                // With no pin the nearest distance is 0.
                var minDistance = map.Pins.Select(p => p.Position.DistanceFrom(userPosition)).DefaultIfEmpty().Min();
                map.MoveToRegion(MapSpan
                    .FromCenterAndRadius(userPosition,
                     new Distance(minDistance + 1000)
                    ));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the platform's maps app through a URI scheme; on a platform not listed here
        /// nothing happens.
        /// </summary>
        private void NavigateToAddress(string address)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // WebUtility.UrlEncode turns spaces into "+", while the Windows branch uses
                    // Uri.EscapeDataString, which turns them into "%20".
                    Device.OpenUri(new Uri(string.Format("http://maps.apple.com/?q={0}", WebUtility.UrlEncode(address))));
                    break;
                case Device.Android:
                    Device.OpenUri(new Uri(string.Format("geo:0,0?q={0}", WebUtility.UrlEncode(address))));
                    break;
                case "WinRT":
                case "WinPhone":
                    Device.OpenUri(new Uri(string.Format("bingmaps:?where={0}", Uri.EscapeDataString(address))));
                    break;
            }
        }

        #endregion
    }
}
