/*
 * Backs the mall-shop list. OnLoad fetches the shops with their current news, keeps those matching
 * the hobby filter, and reruns the last search so the shown groups follow the new data. Search
 * filters the kept shops by name, rebuilds the alphabetical groups, and notifies a change of the
 * whole group list. The commands post navigation to the shop's detail page or to the filter page
 * on the main thread. A second view model carries one shop's name and website address.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Branding.Views.MallShops;
using Dordatro.Mobile;
using Dordatro.Mobile.MallShops;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace Branding.ViewModels.MallShops
{
    /// <summary>
    /// The mall's shops in alphabetical groups, each with its current news, narrowed by a hobby
    /// filter and by the name typed in the search bar.
    /// </summary>
    public class MallShopListViewModel : ViewModelBase, ILoadableViewModel
    {
        /// <summary>
        /// Starts empty, so a search run before OnLoad yields no groups instead of failing.
        /// </summary>
        private IEnumerable<MallShop> mallShops = Enumerable.Empty<MallShop>();
        /// <summary>
        /// Remembered so that OnLoad can apply the same term again after reloading.
        /// </summary>
        private string searchTerm;

        public MallShopListViewModel()
        {
            SearchCommand = new RelayCommand<string>(Search);
            ShowMallShopDetailCommand = new RelayCommand<MallShop>(ShowMallShopDetail);
            // The filter command can run only while App.Instance.AuthenticationProvider is set.
            ShowFiltersCommand = new RelayCommand(ShowFilters, () => App.Instance.AuthenticationProvider != null);
        }

        public MallShopListViewModel(AbstractFilterViewModel.FilterOption filterOption) : this()
        {
            HobbyIdFilter = filterOption.Id;
        }

        public string HobbyIdFilter { get; }

        public IEnumerable<MallShopGroup> MallShopGroups { get; private set; }

        public RelayCommand<string> SearchCommand { get; }

        public RelayCommand<MallShop> ShowMallShopDetailCommand { get; }

        public RelayCommand ShowFiltersCommand { get; }

        public async Task OnLoad()
        {
            // Falls back to the SDK's provider when AuthenticationProvider is null.
            var provider = App.Instance.AuthenticationProvider ?? App.Instance.SDKAuthenticationProvider;
            var service = new EndUserMallShopsService(Dordatro.Mobile.Configuration.Instance.MallShopsUrl, provider, App.Instance.PerformanceCollector);
            // Shops with null hobbies are tested against an empty list. ToList fixes the result,
            // so later searches don't rerun the hobby filter.
            mallShops = (await service.GetMallShopsWithCurrentNews()).Where(s => AbstractFilterViewModel.IsInFilter(HobbyIdFilter, s.Hobbies ?? Enumerable.Empty<string>())).ToList();
            Search(searchTerm);
        }

        /// <summary>Keeps the shops whose name holds the term, whatever its case; a blank term keeps them all.</summary>
        private void Search(string term)
        {
            searchTerm = term;
            // The term is trimmed before matching. A shop with no name never matches a non-blank
            // term, since the empty string contains no text.
            var found = string.IsNullOrWhiteSpace(term) ? mallShops : mallShops.Where(s => (s.Name ?? "").IndexOf(term.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0);
            // Groups are keyed by the upper-cased first letter, with unnamed shops under "#".
            // Because the shops are sorted first, groups follow that order: "apple" and "Avis"
            // both fall under "A", and unnamed shops sort first. An accented initial such as "É"
            // forms its own group.
            MallShopGroups = found.OrderBy(s => s.Name, StringComparer.CurrentCultureIgnoreCase)
                                  .GroupBy(s => string.IsNullOrEmpty(s.Name) ? "#" : s.Name.Substring(0, 1).ToUpperInvariant())
                                  .Select(g => new MallShopGroup(g.Key, g))
                                  .ToList();
            // Raised by hand because MallShopGroups has no notifying setter.
            RaisePropertyChanged(nameof(MallShopGroups));
        }

        private void ShowMallShopDetail(MallShop mallShop)
        {
            // Navigation is posted to the main thread, so the command returns before the page is
            // pushed.
            Device.BeginInvokeOnMainThread(async () =>
                await App.Instance.PushViewAsync(new MallShopDetailView { BindingContext = new MallShopDetailViewModel(mallShop) }));
        }

        private void ShowFilters()
        {
            Device.BeginInvokeOnMainThread(async () => await App.Instance.PushViewAsync(new MallShopFilterView()));
        }

        /// <summary>
        /// A list that carries a Key, the shape a grouped list view uses for its group headers.
        /// </summary>
        public class MallShopGroup : List<MallShop>
        {
            public MallShopGroup(string key, IEnumerable<MallShop> mallShops) : base(mallShops)
            {
                Key = key;
            }

            public string Key { get; }
        }
    }

    public class MallShopWebSiteViewModel : ViewModelBase
    {
        /// <summary>
        /// Leaves Name and WebSiteUri null.
        /// </summary>
        public MallShopWebSiteViewModel()
        {
        }

        public MallShopWebSiteViewModel(MallShop mallShop)
        {
            Name = mallShop.Name;
            WebSiteUri = mallShop.WebSiteUri;
        }

        public string Name { get; }

        public string WebSiteUri { get; }
    }
}
