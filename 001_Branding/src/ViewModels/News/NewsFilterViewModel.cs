/*
 * Handles a chosen filter option in four steps: it builds a hobby-filtered news list, loads it,
 * closes the filter page, and hands the loaded view model to the page that is then on top.
 */
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace Branding.ViewModels.News
{
    public class NewsFilterViewModel : AbstractFilterViewModel
    {

        public RelayCommand<FilterOption> ShowHobbyFilteredNewsCommand { get; private set; }

        public NewsFilterViewModel()
        {
            ShowHobbyFilteredNewsCommand = new RelayCommand<FilterOption>(ShowHobbyFilteredNews);
        }

        private void ShowHobbyFilteredNews(FilterOption filterOption)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var viewModel = new NewsListViewModel(filterOption);
                await viewModel.OnLoad();

                // Loading finishes before the pop, so the list page underneath gets complete data.
                // The casts require the main page to be a MasterDetailPage whose Detail is a
                // NavigationPage.
                await App.Instance.PopViewAsync();
                ((NavigationPage)((MasterDetailPage)App.Instance.MainPage).Detail).Navigation.NavigationStack.Last().BindingContext = viewModel;
            });
        }
    }
}
