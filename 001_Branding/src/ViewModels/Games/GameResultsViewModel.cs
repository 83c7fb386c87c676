/*
 * Loads the ended game sessions and the current user's wins from the games service, and reshapes
 * them into display models that the results screen binds to. OnLoad drives the flow. It shows a
 * loading indicator and fetches the ended sessions. It groups them into ResultSession entries,
 * then fetches the wins and turns them into MyWinning entries, raising a property change each time
 * a list is replaced. Wins are requested only when at least one ended session came back. Any
 * exception from either call hides the indicator and shows an error toast, and by then Sessions
 * may already have been replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Branding.Resources;
using GalaSoft.MvvmLight;
using Dordatro.Mobile;
using Dordatro.Mobile.Games;
using Dordatro.Mobile.Loyalty;

namespace Branding.ViewModels.Games
{
    using Configuration = Dordatro.Mobile.Configuration;
	public class GameResultsViewModel : ViewModelBase, ILoadableViewModel
    {
        public GameResultsViewModel() { }

        /// <summary>
        /// Null until OnLoad receives at least one ended session; the setter is private, so only
        /// the conversion methods replace it.
        /// </summary>
        public IEnumerable<ResultSession> Sessions
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays null when no ended sessions were returned, because the wins call is then skipped.
        /// </summary>
        public IEnumerable<MyWinning> MyWinnings
        {
            get;
            private set;
        }

        public async Task OnLoad()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Loading);

            // A new service client is built on every load from the configured games URL and the
            // app-wide authentication and performance objects.
            EndUserGamesService GamesService = new EndUserGamesService( Configuration.Instance.GamesUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector );

			try
			{
				IEnumerable<GameSession> sessions = await GamesService.GetEndedGameSessions();

				// A null or empty result leaves both lists untouched, so data from a previous load
				// stays bound.
				if ( sessions != null && sessions.Count() > 0 )
				{
					this.ConvertGameSessionToResultSession( sessions );

					// Wins are fetched only after Sessions has been published, so the results list
					// can already show even if this second call throws.
					IEnumerable<TombolaSession> mySessions = await GamesService.GetWins();

					ConvertSessionToMyWinning( mySessions ); 
				}
			}
			catch (Exception)
			{
				// The indicator must be hidden here as well, because the return skips the
				// HideLoading at the end of the method.
				UserDialogs.Instance.HideLoading();
				UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
				return;
			}

			UserDialogs.Instance.HideLoading();
		}

		/// <summary>
		/// Sessions that share game id, label, draw date, winner count and image become one
		/// ResultSession with merged winners. For example, two sessions of the same game drawn the
		/// same day, with prize "A" (winners X, Y) and prize "B" (winner Z), give one entry whose
		/// Winners holds X–A, Y–A and Z–B.
		/// </summary>
		private void ConvertGameSessionToResultSession( IEnumerable<GameSession> sessions )
		{
			// Only Winners and the prize label travel with each group element; the header comes
			// from the key, so sessions that differ in any key field stay separate.
			var grouped = from s in sessions
				group new
				{
					Winners = s.Winners,
					Label = s.Mode.Prize.Label
				} by new
				{
					GameId = s.GameId,
					Label = s.Label,
					DrawDate = s.DrawDate,
					WinnersCount = s.Mode.WinnersCount,
					ImageUri = s.ImageUri
				} into g
				select g;

			var sessionsList = new List<ResultSession>();
			foreach ( var group in grouped )
			{
			    var session = new ResultSession();

				session.Label = group.Key.Label;
			    session.ImageUri = group.Key.ImageUri;
			    // The date uses a fixed day/month/year pattern rather than the device culture.
			    session.DrawDateLabel = string.Format(AppResources.DrawOf, group.Key.DrawDate.ToString("dd/MM/yyyy"));

				// Counts of 0 or 1 use the singular resource; only values above 1 use the plural
				// one.
				if ( group.Key.WinnersCount > 1 )
				    session.WinnerCountLabel = string.Format(AppResources.CountWinners, group.Key.WinnersCount);
				else
				    session.WinnerCountLabel = string.Format(AppResources.CountWinner, group.Key.WinnersCount);

				foreach ( var gameSession in group )
				{
					foreach ( var person in gameSession.Winners )
					{
						// Label here is the prize label captured in the grouping, not the session
						// label.
						session.Winners.Add(new WinnerAndPrize
						{
							Name = person.FirstName + " " + person.LastName,
							Win = gameSession.Label
						});
					}
				}

			    sessionsList.Add(session);
			}

		    Sessions = sessionsList;
			// The name string must match the Sessions property exactly for bindings to refresh.
			this.RaisePropertyChanged("Sessions");
		}


		/// <summary>
		/// Makes one MyWinning per won session, in input order, from the draw date, the session
		/// label and the prize label.
		/// </summary>
		private void ConvertSessionToMyWinning( IEnumerable<TombolaSession> sessions )
		{
			var myWinnings = new List<MyWinning>();
			foreach (var session in sessions)
			{
			    var winning = new MyWinning();
			    winning.DrawLabel = string.Format(AppResources.DrawOf, session.DrawDate.ToString("dd/MM/yyyy"));
			    winning.Label = session.Label;
			    winning.Winning = session.Mode.Prize.Label;

				myWinnings.Add(winning);
			}

		    MyWinnings = myWinnings;
			this.RaisePropertyChanged("MyWinnings");
		}

		/// <summary>
		/// Builds three sample sessions in memory and runs them through both conversions, filling
		/// Sessions and MyWinnings without calling the service.
		/// </summary>
		private void CreateFakeData()
		{
			var sessions = new[] {
				new TombolaSession() {
				    DrawDate = DateTime.Now,
				    Label = "Gagnez jusqu'à 50€ de bons d'achat",
				    Mode = new Mode
				    {
				        WinnersCount = 5,
				        Prize = new LoyaltyOfferPrize
				        {
				            Label = "Un bon de 50€"
				        }
				    },
				    Winners = new PersonBase[]
				    {
				        new PersonBase
				        {
				            LastName = "Doe",
				            FirstName = "John",
				            ProviderId = "1234"
				        },
				        new PersonBase
				        {
				            LastName = "Doe2",
				            FirstName = "John2",
				            ProviderId = "1235"
				        },
				        new PersonBase
				        {
				            LastName = "Doe3",
				            FirstName = "John3",
				            ProviderId = "1236"
				        },
				        new PersonBase
				        {
				            LastName = "Doe4",
				            FirstName = "John4",
				            ProviderId = "1237"
				        }
				    }
				},
				new TombolaSession()
				{
				    DrawDate = DateTime.Now,
				    Label = "Gagnez jusqu'à 50€ de bons d'achat",
				    Mode = new Mode
				    {
				        WinnersCount = 2,
				        Prize = new LoyaltyOfferPrize
				        {
				            Label = "Un bon de 25€"
				        }
				    },
				    Winners = new PersonBase[]
				    {
				        new PersonBase
				        {
				            LastName = "Dane",
				            FirstName = "Jane",
				            ProviderId = "1234"
				        },
				        new PersonBase
				        {
				            LastName = "Dane",
				            FirstName = "Jane",
				            ProviderId = "1235"
				        }
				    }
				},
				new TombolaSession()
				{
				    DrawDate = DateTime.Now,
				    Label = "Un jean gratuit",
				    Mode = new Mode
				    {
				        WinnersCount = 5,
				        Prize = new LoyaltyOfferPrize
				        {
				            Label = "Un jean gratuit"
				        }
				    },
				    Winners = new PersonBase[]
				    {
				        new PersonBase
				        {
				            LastName = "Doe",
				            FirstName = "John",
				            ProviderId = "1234"
				        },
				        new PersonBase
				        {
				            LastName = "Doe2",
				            FirstName = "John2",
				            ProviderId = "1235"
				        },
				        new PersonBase
				        {
				            LastName = "Doe3",
				            FirstName = "John3",
				            ProviderId = "1236"
				        },
				        new PersonBase
				        {
				            LastName = "Doe4",
				            FirstName = "John4",
				            ProviderId = "1237"
				        }
				    }
				}

			};

			this.ConvertGameSessionToResultSession( sessions );

			this.ConvertSessionToMyWinning( sessions );
		}
	}

    /// <summary>
    /// The constructor creates an empty Winners collection, so the grouping code can add to it
    /// directly.
    /// </summary>
    public class ResultSession
    {
        public ResultSession()
        {
            this.Winners = new System.Collections.ObjectModel.ObservableCollection<WinnerAndPrize>();
        }

        public string Label { get; set; }

		public string ImageUri { get; set; }

		public string DrawDateLabel { get; set; }

		public string WinnerCountLabel { get; set; }

		public System.Collections.ObjectModel.ObservableCollection<WinnerAndPrize> Winners { get; set; }
    }

    public class WinnerAndPrize
    {
        public string Name { get; set; }
        public string Win { get; set; }
    }

    /// <summary>
    /// One row of the user's own wins: the draw date line, the session label and the prize label.
    /// </summary>
    public class MyWinning
    {
        public string DrawLabel { get; set; }

        public string Label { get; set; }

        public string Winning { get; set; }

    }
}
