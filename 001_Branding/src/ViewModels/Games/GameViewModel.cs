/*
 * Builds the screen state for one game from its sessions and lets the user register for one of
 * them. The constructor takes the header text from the first session. It then makes one
 * GameSessionWrapper per session, setting its label, action text and enabled state from sign-in
 * status, earlier participation and the user's loyalty balance. OnLoad refreshes the person and
 * replaces the subtitle with the current points. BetCommand asks for confirmation, registers
 * through the games service, marks the session as played, refreshes the person and opens the bet
 * screen. DisplayToSCommand opens the game's terms URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Branding.Models;
using Branding.Resources;
using Branding.Views.Games;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile;
using Dordatro.Mobile.Games;
using Dordatro.Mobile.Loyalty;
using Xamarin.Forms;

namespace Branding.ViewModels.Games
{
    using Configuration = Dordatro.Mobile.Configuration;
	public class GameViewModel : ViewModelBase, ILoadableViewModel
    {
        /// <summary>
        /// Kept so Bet can flag the whole game as played and hand it on to the next view model.
        /// </summary>
        private GameWrapper game;

        public GameViewModel() { }


        /// <summary>
        /// Throws ArgumentNullException for a null wrapper, and First() throws
        /// InvalidOperationException for an empty Sessions sequence. A null playedSessions means no
        /// session counts as already played.
        /// </summary>
        public GameViewModel( GameWrapper gameWrapper, IEnumerable<GameSession> playedSessions )
        {
            if ( gameWrapper == null )
                throw new ArgumentNullException( "gameWrapper" );

            this.game = gameWrapper;
            this.BetCommand = new RelayCommand<GameSessionWrapper>(this.Bet);
            this.DisplayToSCommand = new RelayCommand(this.DisplayToS);

            var session = gameWrapper.Sessions.First();
            this.Label = session.Label.ToUpper();
            this.Terms = session.Terms;
            this.Description = session.Description;
            this.ImageUri = session.ImageUri;
			// Converted to local time and formatted with the culture's general short date and time
			// pattern.
			this.DrawDate = string.Format( AppResources.DrawDate, session.DrawDate.ToLocalTime().ToString( "g" ) );
            this.GameSessions = new System.Collections.ObjectModel.ObservableCollection<GameSessionWrapper>();

            foreach ( var session2 in gameWrapper.Sessions )
            {
                var hasAlreadyPlayed = false;
                if (playedSessions != null)
					hasAlreadyPlayed = playedSessions.Where( p => p.Id == session2.Id ).Any();

                var label = string.Empty;
				// Zero bet units mark a free game, whose description leaves out the bet.
				if ( session2.Mode.Bet.Units == 0 )
					label = string.Format( AppResources.BetDescriptionFreeGame, session2.Mode.Prize );
				else
					label = string.Format(AppResources.BetDescription, session2.Mode.Bet, session2.Mode.Prize);

                var session2Wrapper = new GameSessionWrapper
                {
                    Label = label,
					GameSession = session2
                };

        		// Without an authentication provider, every session is disabled and the subtitle
        		// asks the user to sign in; this check takes priority over earlier participation.
        		if ( App.Instance.AuthenticationProvider == null )
                {
					this.SubTitle = "Connectez-vous pour jouer !";
                    this.RaisePropertyChanged( "SubTitle" );
                    session2Wrapper.ActionText = "Connectez-vous pour jouer !";
                    session2Wrapper.IsEnabled = false;
                }
                else if (hasAlreadyPlayed)
                {
                    // IsEnabled is not set on this branch, so it keeps the wrapper's own default.
                    session2Wrapper.AlreadyPlayed = true;
                    session2Wrapper.ActionText = AppResources.AlreadyRegistrerForGameSession;
                }
                else
                {
                    session2Wrapper.AlreadyPlayed = false;
                    if ( session2.Mode.Bet.Units == 0 )
                    {
						session2Wrapper.ActionText = AppResources.GameFreeRegister;
						session2Wrapper.IsEnabled = true;
                    }
                    else if ( session2.Mode.Bet.UnitType == LoyaltyUnitType.Points )
                    {
                        // Enabled only when the person's points cover the bet, so a 50-point bet
                        // with 40 points leaves it disabled; a missing person manager also
                        // disables it.
                        session2Wrapper.IsEnabled = App.Instance.PersonManager != null && App.Instance.PersonManager.Person.Loyalty.Points >= session2.Mode.Bet.Units;
                        session2Wrapper.ActionText = string.Format(AppResources.BetPoints, session2.Mode.Bet);
                    }
                    else
                    {
                        // Any unit type other than points is compared against the money balance
                        // instead.
                        session2Wrapper.IsEnabled = App.Instance.PersonManager != null && App.Instance.PersonManager.Person.Loyalty.Money >= session2.Mode.Bet.Units;
                        session2Wrapper.ActionText = string.Format(AppResources.BetMoney, session2.Mode.Bet);
                    }
                }

				this.GameSessions.Add( session2Wrapper );
            }
        }

		public string SubTitle { get; private set; }

		public string Label { get; private set; }

		public string Terms { get; private set; }

		public string Description { get; private set; }

		public string DrawDate { get; private set; }

		public string ImageUri { get; private set; }

		public System.Collections.ObjectModel.ObservableCollection<GameSessionWrapper> GameSessions { get; set; }

		public RelayCommand<GameSessionWrapper> BetCommand { get; private set; }

		public RelayCommand DisplayToSCommand { get; private set; }

		public async Task OnLoad()
		{
			if ( App.Instance.PersonManager != null )
			{
				// The refresh comes first so the subtitle shows the current balance; this
				// overwrites any sign-in subtitle set by the constructor.
				await App.Instance.PersonManager.RefreshPerson();

			    var points = App.Instance.PersonManager.Person.Loyalty.Points;
			    this.SubTitle = string.Format( AppResources.CreateVoucherSubTitle, points);
				this.RaisePropertyChanged( "SubTitle" );
			}
		}

		/// <summary>
		/// Returns as soon as the dialog is shown; registration runs in the OnAction callback, and
		/// only after the user confirms.
		/// </summary>
		private async void Bet( GameSessionWrapper gameSessionWrapper )
		{
			UserDialogs.Instance.Confirm( new ConfirmConfig
			{
				Message = "Etes vous sur de participer à ce jeu ?" + Environment.NewLine + "(Je certifie être majeur)",
                OkText = "Participer",
				CancelText = "Annuler",
                Title = "Participer au jeu",
				OnAction = async result =>
				{
					if ( !result )
						return;

					UserDialogs.Instance.ShowLoading(AppResources.Saving);

				    try
				    {
				        var service = new EndUserGamesService(Configuration.Instance.GamesUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);
				        await service.RegisterToSession(gameSessionWrapper.GameSession.Id);

				        // Both flags are set right after registration succeeds, so they stay set
				        // even if a later step throws.
				        this.game.AlreadyPlayed = true;
				        gameSessionWrapper.AlreadyPlayed = true;

				        gameSessionWrapper.ActionText = AppResources.AlreadyRegistrerForGameSession;

				        // Refreshed so the balance reflects the bet before the next screen loads.
				        await App.Instance.PersonManager.RefreshPerson();

				        // Loading is hidden before navigation; if an earlier step throws, the
				        // catch hides it and shows the error.
				        UserDialogs.Instance.HideLoading();

				        // The next screen receives the same game and the chosen session.
				        await App.Instance.PushViewAsync(new GameBetView
				        {
				            BindingContext = new GameBetViewModel(this.game, gameSessionWrapper.GameSession)
				        });
				    }
				    catch (System.Exception)
				    {
				        UserDialogs.Instance.HideLoading();
				        UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
				    }
				}
			} );
		}

		private void DisplayToS()
		{
			// TosUrl must be an absolute URI string, or the Uri constructor throws.
			Device.OpenUri( new Uri( game.TosUrl ) );
		}
	}
}
