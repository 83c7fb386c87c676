/*
 * Shows one charity with the user's current points and donates to it after the user confirms.
 * OnLoad refreshes the person, formats the points label, then fetches the charity by CharityId.
 * Donate reads the Charity set by that load, so OnLoad must finish first. Each step builds a new
 * EndUserDonationsService from the same configuration and providers. After a donation succeeds, a
 * CharityDonationView is pushed with the charity and the chosen mode.
 */
using System;
using Branding.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Branding.Resources;
using Branding.Views.Donations;

namespace Branding.ViewModels.Donations
{
    public class CharityViewModel : ViewModelBase, ILoadableViewModel
    {
        #region Commands

        public RelayCommand<DonationModeWrapper> DonateCommand { get; private set; }

        #endregion
        #region Bindable Properties

        public string CharityId { get; private set; }

        public CharityWrapper Charity { get; private set; }
        public string CurrentAccountlabel { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves CharityId null, so a later OnLoad asks the service for a null id.
        /// </summary>
        public CharityViewModel()
        {
            DonateCommand = new RelayCommand<DonationModeWrapper>(Donate);
        }

        public CharityViewModel(string charityId)
        {
            CharityId = charityId;
            DonateCommand = new RelayCommand<DonationModeWrapper>(Donate);
        }

        #endregion

        #region Methods

        public async Task OnLoad()
        {
            await LoadDetail();
        }

        private async Task LoadDetail()
        {
			// Awaited before Person.Loyalty.Points is read so the label shows the balance after
			// the refresh.
			await App.Instance.PersonManager.RefreshPerson();
			var points = App.Instance.PersonManager.Person.Loyalty.Points;
            var donationsService = new Dordatro.Mobile.Donations.EndUserDonationsService(
                Dordatro.Mobile.Configuration.Instance.CharityUrl,
                App.Instance.AuthenticationProvider,
                App.Instance.PerformanceCollector
            );

            // The resource format string is filled with the points value as its only argument.
            CurrentAccountlabel = string.Format(
                AppResources.CreateVoucherSubTitle,
                points
            );
            // Auto-properties with private setters raise no notification on their own, so each
            // change is announced by name.
            RaisePropertyChanged("CurrentAccountlabel");

            // Runs after the label notification, so the points label can appear before the charity
            // arrives.
            var charity = await donationsService.GetCharity(CharityId);

            Charity = new CharityWrapper(charity);
            RaisePropertyChanged("Charity");
        }


        /// <summary>
        /// Called when the donate command is executed
        /// </summary>
        private void Donate(DonationModeWrapper mode)
        {
            // Confirm returns at once. All the donation work happens later in OnAction, with
            // result false when the user cancels.
            UserDialogs.Instance.Confirm(
                new ConfirmConfig{
                    Message = "Etes vous sur de vouloir faire ce don ?",
                    OkText = "Oui",
                    CancelText = "Annuler",
                    Title = "Faire un don",
                    OnAction = async (result) =>
                    {
                        if (!result)
                            return;
                        // The loading overlay covers the service call. It is hidden only on the
                        // success path, before the view is pushed.
                        UserDialogs.Instance.ShowLoading(Resources.AppResources.Saving);
                        try
                        {
                            // The Charity.Id and mode.Id pair identifies the donation. The
                            // returned value is not used afterwards.
                            var action = await new Dordatro.Mobile.Donations.EndUserDonationsService(
                                Dordatro.Mobile.Configuration.Instance.CharityUrl,
                                App.Instance.AuthenticationProvider,
                                App.Instance.PerformanceCollector
                            ).Donate(
                                Charity.Id, 
                                mode.Id
                            );
                            
                            UserDialogs.Instance.HideLoading();

                            // Pushed only after Donate completes without throwing. The new view
                            // model gets the same Charity and mode instances.
                            await App.Instance.PushViewAsync(
                                new CharityDonationView
                                {
                                    BindingContext = new CharityDonationViewModel(Charity, mode)
                                }
                            );  
                        }
                        catch (Exception)
                        {
                            // Catches exceptions from both the donation call and the navigation,
                            // and shows the message for 2000 ms.
                            UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
                        }
                    }
                }
            );
        }

        #endregion
    }
}
