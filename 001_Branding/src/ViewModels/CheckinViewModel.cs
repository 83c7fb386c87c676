/*
 * Records a store check-in for the current person and tells the user how it went. The constructor
 * builds a customer-master service from the shared configuration and app instance. CheckinCommand
 * runs Checkin, which sends a Branding StoreCheckin event carrying the configured brand and the
 * person's id.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile;
using Branding.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Messaging;
using Branding.Messages;
using System.Runtime.CompilerServices;
using Dordatro.Mobile.Common;
using Dordatro.Mobile.CustomerMaster;

namespace Branding.ViewModels
{
    using Configuration = Dordatro.Mobile.Configuration;
    public class CheckinViewModel : ViewModelBase
    {
		private readonly EndUserCustomerMasterService customerMasterService;

		public CheckinViewModel()
        {
			CheckinCommand = new RelayCommand(Checkin);
			customerMasterService = new EndUserCustomerMasterService(Configuration.Instance.CustomerMasterUrl,
				App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector );
		}

        public RelayCommand CheckinCommand { get; private set; }

        private async void Checkin()
        {
			var person = App.Instance.PersonManager.Person;
			try
			{
				await customerMasterService.SendEvent(
					DordatroEventFactory.CreateEventFromType(
						DordatroEventSource.Branding,
						DordatroEventTypes.StoreCheckin,
						Configuration.Instance.Brand,
						person.Id)
					).ConfigureAwait(false);
			}
			catch (Exception)
			{
				// Any exception while building or sending the event shows a two-second error toast
				// and returns, so the success alert appears only after SendEvent completes.
				UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
				return;
			}
			// ConfigureAwait(false) lets the code after the await run off the UI thread, so the
			// alert is posted back to the main thread.
			Device.BeginInvokeOnMainThread(async () => {
				await App.Instance.MainPage.DisplayAlert("Checkin !", "Votre checkin a bien été enregistré !", "ok");
			});
        }
    }
}
