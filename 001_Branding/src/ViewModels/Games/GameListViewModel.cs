/*
 * Loads the active game sessions, groups them per game into GameWrapper items for the bound list,
 * and opens the game or results views on command. LoadGames fetches sessions with the user's
 * authentication provider, falling back to the SDK provider. Only when a user provider exists does
 * it refresh the person's points for the subtitle and fetch the user's session registrations.
 * Those registrations are kept in a field, used to flag games already played, and handed to
 * GameViewModel when a game is opened.
 */
using Branding.Models;
using Branding.Resources;
using Branding.Views.Games;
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
using Xamarin.Forms;

namespace Branding.ViewModels.Games
{
    using Configuration = Dordatro.Mobile.Configuration;
    public class GameListViewModel : ViewModelBase, ILoadableViewModel
    {
        public GameListViewModel()
        {
            ShowGameCommand = new RelayCommand<GameWrapper>(ShowGame);
            Games = new ObservableCollection<GameWrapper>();
            // The results command can execute only while a user authentication provider exists, as
            // CanShowGameResults checks.
            ShowGameResultsCommand = new RelayCommand(ShowGameResults, CanShowGameResults);
        }

        public string SubTitle { get; private set; }
        public bool IsLoading { get; private set; }
        public ObservableCollection<GameWrapper> Games { get; set; }

        public RelayCommand<GameWrapper> ShowGameCommand { get; private set; }
        public RelayCommand ShowGameResultsCommand { get; private set; }

        public async Task OnLoad()
        {
            await LoadGames();
        }

        public async Task LoadGames()
        {
            IsLoading = true;
            RaisePropertyChanged("IsLoading");

            var authProvider = App.Instance.AuthenticationProvider != null ? App.Instance.AuthenticationProvider : App.Instance.SDKAuthenticationProvider;
            var endUserGamesService = new EndUserGamesService(Configuration.Instance.GamesUrl, authProvider, App.Instance.PerformanceCollector);
            // Starts as an empty sequence, so grouping still gets a sequence when the network
            // lambda does not assign it.
            IEnumerable<GameSession> sessions = new GameSession[] { };
            await NetworkManager.ExecuteNetworkOperationIfPossible(async () =>
            {
                sessions = await endUserGamesService.GetActiveGameSessions();
            });

            if (App.Instance.AuthenticationProvider != null)
            {
                endUserGamesService = new EndUserGamesService(Configuration.Instance.GamesUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);

                await App.Instance.PersonManager.RefreshPerson();
                // With 120 points, for example, the subtitle is the CreateVoucherSubTitle format
                // filled with 120.
                double totalPoints = App.Instance.PersonManager.Person.Loyalty.Points;
                SubTitle = string.Format(AppResources.CreateVoucherSubTitle, totalPoints);
                RaisePropertyChanged("SubTitle");

                await NetworkManager.ExecuteNetworkOperationIfPossible(async () =>
                {
                    this._playedGameSessions = await endUserGamesService.GetSessionRegistrations();
                });
            }

            // Without a user provider, the field keeps what an earlier load stored, and is null on
            // a first load; null turns off the already-played check.
            CreateGameWrapper(sessions, _playedGameSessions);

            IsLoading = false;
            RaisePropertyChanged("IsLoading");
            // Games is changed in place, and this change notification comes after the rebuild.
            RaisePropertyChanged("Games");
        }

        private IEnumerable<GameSession> _playedGameSessions;

        private void CreateGameWrapper(IEnumerable<GameSession> sessions, IEnumerable<GameSession> playedGameSessions)
        {
            // Clearing first keeps repeated loads from adding duplicate entries.
            Games.Clear();
            foreach (var sessionsGroup in sessions.GroupBy(s => s.GameId).Select(g => g))
            {
                // The session with the fewest bet units gives the game's minimum price; for
                // sessions with 5 and 0 units it picks 0, and the label becomes FreeGame.
                var session = sessionsGroup.OrderBy(s => s.Mode.Bet.Units).First();
                string minimumUnitLabel = session.Mode.Bet.Units.ToString();
                if (session.Mode.Bet.Units == 0)
                {
                    minimumUnitLabel = AppResources.FreeGame;
                }
                else if (session.Mode.Bet.UnitType == LoyaltyUnitType.Money)
                {
                    // A 10-unit money bet becomes "10 " followed by the Money resource text.
                    minimumUnitLabel = minimumUnitLabel + " " + AppResources.Money;
                }
                else
                {
                    minimumUnitLabel = minimumUnitLabel + " " + AppResources.Points;
                }

                bool alreadyPlayed = false;

                if (playedGameSessions != null)
                {
                    // A game counts as played only when every session in its group is among the
                    // registrations, matched by Id; one unregistered session leaves it false.
                    alreadyPlayed = sessionsGroup.All(s => playedGameSessions.Contains<GameSession>(s, new GameSessionEqualityComparer()));
                }

                // Label, image, draw date and terms link come from the group's first session in
                // service order, price fields from the cheapest session, and Sessions keeps the
                // whole group.
                Games.Add(new GameWrapper()
                {
                    Label = sessionsGroup.First().Label,
                    ImageUri = sessionsGroup.First().ImageUri,
                    MinimumUnitsLabel = minimumUnitLabel,
                    NextDrawLabel = sessionsGroup.First().DrawDate.ToLocalTime().ToString("g"),
                    AlreadyPlayed = alreadyPlayed,
                    IsNotFreeGame = session.Mode.Bet.Units != 0,
                    TosUrl = sessionsGroup.First().TosUrl,
                    Sessions = sessionsGroup
                });
            }
        }

        private void ShowGame(GameWrapper gameWrapper)
        {
            // The view is built and pushed on the main thread, so the command returns before
            // navigation finishes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var view = new GameView();
                // Passes the registrations from the most recent load, which may be null.
                view.BindingContext = new GameViewModel(gameWrapper, _playedGameSessions);
                await App.Instance.PushViewAsync(view);
            });
        }
        private void ShowGameResults()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var view = new GameResultsView();
                await App.Instance.PushViewAsync(view);
            });
        }

        private bool CanShowGameResults()
        {
            return App.Instance.AuthenticationProvider != null;
        }

        /// <summary>
        /// Matches sessions on Id alone, so a registration equals an active session even when their
        /// other fields differ.
        /// </summary>
        private class GameSessionEqualityComparer : IEqualityComparer<GameSession>
        {
            public bool Equals(GameSession x, GameSession y)
            {
                return x.Id.Equals(y.Id);
            }

            public int GetHashCode(GameSession obj)
            {
                return obj.Id.GetHashCode();
            }
        }
    }
}
