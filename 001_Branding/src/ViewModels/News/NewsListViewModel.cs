/*
 * Loads news from the mall shops service, keeps only items that match an optional hobby id filter,
 * and exposes them as DisplayedNews for the list page. OnLoad must complete before anything is
 * shown, because DisplayedNews is null until LoadAllNews finishes. Selecting an item pushes a
 * detail page bound to a NewsDetailViewModel. The filters page can only be opened when the app has
 * an AuthenticationProvider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Branding.Views.News;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Dordatro.Mobile.MallShops;
using Xamarin.Forms;

namespace Branding.ViewModels.News
{
    using Configuration = Dordatro.Mobile.Configuration;
    public class NewsListViewModel : ViewModelBase, ILoadableViewModel
    {

        /// <summary>
        /// Full unfiltered result of the last load; GetFilteredNews derives DisplayedNews from it.
        /// </summary>
        public IEnumerable<Dordatro.Mobile.MallShops.News> NewsList { get; private set; }

        public ObservableCollection<Dordatro.Mobile.MallShops.News> DisplayedNews { get; private set; }

        public IEnumerable<Hobby> Hobbies { get; set; }

        public RelayCommand<Dordatro.Mobile.MallShops.News> ShowNewsDetailCommand { get; private set; }

        public RelayCommand ShowFiltersCommand { get; private set; }

        /// <summary>
        /// Hobby id taken from the filter option; null when the parameterless constructor is used.
        /// </summary>
        public string HobbyIdFilter { get; private set; }


        public NewsListViewModel()
        {
            NewsList = new ObservableCollection<Dordatro.Mobile.MallShops.News>();
            ShowNewsDetailCommand = new RelayCommand<Dordatro.Mobile.MallShops.News>(ShowNewsDetail);
            ShowFiltersCommand = new RelayCommand(ShowFilters, CanShowFilters);
        }

        public NewsListViewModel(AbstractFilterViewModel.FilterOption filterOption) : this()
        {
            HobbyIdFilter = filterOption.Id;
        }

        /// <summary>
        /// View model loading
        /// </summary>
        public async Task OnLoad()
        {
            await LoadAllNews();
        }

        public async Task LoadAllNews()
        {
            // Falls back to SDKAuthenticationProvider when AuthenticationProvider is null.
            IAuthenticationProvider provider = App.Instance.AuthenticationProvider != null ? App.Instance.AuthenticationProvider : App.Instance.SDKAuthenticationProvider;

            var mallShopsService = new EndUserMallShopsService(Configuration.Instance.MallShopsUrl, provider,
                                                               App.Instance.PerformanceCollector);
            NewsList = await mallShopsService.GetNewsWithMallShopsNames();

            var filteredNews = GetFilteredNews();

            DisplayedNews = new ObservableCollection<Dordatro.Mobile.MallShops.News>(filteredNews);
            // DisplayedNews is a plain auto-property, so bindings only see the new collection
            // through this explicit notification.
            RaisePropertyChanged("DisplayedNews");
        }

        private IEnumerable<Dordatro.Mobile.MallShops.News> GetFilteredNews()
        {
            // ToList fixes the filtered result at load time instead of re-running the filter each
            // time the collection is read.
            return NewsList.Where(news => AbstractFilterViewModel.IsInFilter(HobbyIdFilter, news.publisherHobbies)).ToList();
        }

        private void ShowNewsDetail(Dordatro.Mobile.MallShops.News news)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var newsDetailView = new NewsDetailView();
                newsDetailView.BindingContext = new NewsDetailViewModel(news);
                await App.Instance.PushViewAsync(newsDetailView);
            });
        }

        private void ShowFilters()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                NewsFilterView filtersView = new NewsFilterView();
                await App.Instance.PushViewAsync(filtersView);
            });
        }

        private bool CanShowFilters()
        {
            // RelayCommand uses this as CanExecute, so the filters command is disabled whenever
            // AuthenticationProvider is null.
            return App.Instance.AuthenticationProvider != null;
        }
    }
}
