/*
 * Backs a home screen: the constructor binds each command to a handler that pushes a new view
 * through App.Instance, and OnLoad fills the bound properties. OnLoad first sets Title from the
 * configuration. Then, inside NetworkManager's guarded call, it loads games through a
 * GameListViewModel and the first five news items from the mall-shops service, raising a change
 * notification after each assignment. Games and News remain null unless that network operation
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Branding.Configuration;
using Branding.Models;
using Branding.ViewModels.Games;
using Branding.ViewModels.News;
using Branding.Views;
using Branding.Views.Games;
using Branding.Views.News;
using Branding.Views.WelcomeTour;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile;
using Dordatro.Mobile.Games;
using Dordatro.Mobile.MallShops;
using Branding.Resources;
using Xamarin.Forms;

namespace Branding.ViewModels
{
    public class ROHomeViewModel : ViewModelBase, ILoadableViewModel
    {
        public ROHomeViewModel()
        {
            // Commands are created once here; the two generic ones receive the tapped item as
            // their command parameter.
            ShowHistoryCommand = new RelayCommand(ShowHistory);
            ShowGameListCommand = new RelayCommand(ShowGameList);
            GameTappedCommand = new RelayCommand<GameWrapper>(GameTapped);
            NewsItemTappedCommand = new RelayCommand<Dordatro.Mobile.MallShops.News>(NewItemTapped);
            ShowNewsListCommand = new RelayCommand(ShowNewsList);
            SignUpCommand = new RelayCommand(SignUp);
			ShowWelcomeTourCommand = new RelayCommand(ShowWelcomeTour);
        }

        public String Title { get; private set; }

        public String UnitLabel { get; private set; }

        public String CountUnits { get; private set; }

        public IEnumerable<GameWrapper> Games { get; private set; }

        // Dordatro.Mobile Entities
        public IEnumerable<Dordatro.Mobile.MallShops.News> News { get; private set; }
        #region Commands

        public RelayCommand ShowHistoryCommand { get; private set; }
        public RelayCommand ShowGameListCommand { get; private set; }
        public RelayCommand<GameWrapper> GameTappedCommand { get; private set; }
        public RelayCommand<Dordatro.Mobile.MallShops.News> NewsItemTappedCommand { get; private set; }
        public RelayCommand ShowNewsListCommand { get; private set; }
        public RelayCommand SignUpCommand { get; private set; }
        public RelayCommand ShowWelcomeTourCommand { get; private set; }
        
        #endregion

        public async Task OnLoad()
        {
            var configReader = DependencyService.Get<IConfigurationReader>();
            var config = configReader.ReadConfiguration();
            Title = config.ApplicationName;
            // The setters are private and do not notify on their own, so each assignment is
            // followed by an explicit RaisePropertyChanged so that bindings refresh.
            RaisePropertyChanged("Title");

            await NetworkManager.ExecuteNetworkOperationIfPossible(async () =>
            {
                var vm = new GameListViewModel();
                // A throwaway GameListViewModel is reused only for its loading logic; its Games
                // sequence is then shared with this view model.
                await vm.LoadGames();
                Games = vm.Games;
                RaisePropertyChanged("Games");

                // Uses the app's authentication provider when one is set and falls back to the SDK
                // provider when it is null.
                var authProvider = App.Instance.AuthenticationProvider ?? App.Instance.SDKAuthenticationProvider;
                var service = new EndUserMallShopsService(Dordatro.Mobile.Configuration.Instance.MallShopsUrl, authProvider, App.Instance.PerformanceCollector);
                var news = await service.GetNewsWithMallShopsNames();
                // Take is lazily evaluated, so News is a query over the fetched sequence that
                // yields at most five items, or fewer if the service returns fewer.
                News = news.Take(5);
                RaisePropertyChanged("News");
            });
        }

        /// <summary>
        /// The handlers are async void because RelayCommand takes a plain Action, so an exception
        /// thrown while pushing a view never reaches the command's caller.
        /// </summary>
        private async void ShowHistory()
        {
            await App.Instance.PushViewAsync(new MoneyHistoryView());
        }

        private async void ShowGameList()
        {
            await App.Instance.PushViewAsync(new GameListView());
        }

        private async void GameTapped(GameWrapper game)
        {
            var gameVM = new GameViewModel(game, null);
            // The view model is attached as BindingContext before the push, so bindings resolve
            // when the page appears.
            var view = new GameView { BindingContext = gameVM };
            await App.Instance.PushViewAsync(view);
        }

        private async void NewItemTapped(Dordatro.Mobile.MallShops.News news)
        {
            var vm = new NewsDetailViewModel(news);
            var view = new NewsDetailView { BindingContext = vm };
            await App.Instance.PushViewAsync(view);
        }

        private async void ShowNewsList()
        {
            await App.Instance.PushViewAsync(new NewsListView());
        }

        private async void SignUp()
        {
            // Shows a sheet with a cancel button, no destructive button and two options, and
            // returns the chosen button's text.
            var chosenOption = await App.Instance.MainPage.DisplayActionSheet(AppResources.Connection, AppResources.Cancel, null, 
                                                                            AppResources.Connect, AppResources.EndCreateAccount);

            // The result is matched against the resource strings with culture-aware,
            // case-insensitive comparison; cancel or a null result matches neither branch, so
            // nothing is pushed.
            if (AppResources.Connect.Equals(chosenOption, StringComparison.CurrentCultureIgnoreCase))
            {
                await App.Instance.PushViewAsync(new ConnectionView());
            }
            else if (AppResources.EndCreateAccount.Equals(chosenOption, StringComparison.CurrentCultureIgnoreCase))
            {
                await App.Instance.PushViewAsync(new SignUpView());
            }
        }

		private async void ShowWelcomeTour()
		{
			await App.Instance.PushViewAsync(new WelcomeTourView());
		}
    }
}
