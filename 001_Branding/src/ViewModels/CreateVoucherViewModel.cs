/*
 * Shows an offer's point cost and the person's balance, and turns points into a voucher after the
 * user confirms. OnLoad must run before the command can do anything: it builds the loyalty service
 * that CreateVoucher uses, fills CountPoints and SubTitle, and decides whether the command is
 * enabled. Confirming calls the service, reloads the person so the new point balance is seen, then
 * closes the page.
 */
using System;
using System.Threading.Tasks;

using Acr.UserDialogs;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Branding.Configuration;

using Newtonsoft.Json;

using Xamarin.Forms;

using Branding.Resources;

using Dordatro.Mobile.Loyalty;

using Voucher = Dordatro.Mobile.Loyalty.Voucher;

namespace Branding.ViewModels
{
    public class CreateVoucherViewModel : ViewModelBase, ILoadableViewModel
    {
        private bool _canCreateVoucher;
        private EndUserLoyaltyService _endUserLoyaltyService;

        public CreateVoucherViewModel()
        {
            // The can-execute check reads _canCreateVoucher, which starts false, so the command
            // stays disabled until OnLoad has compared the points.
            CreateVoucherCommand = new RelayCommand(CreateVoucher, CanCreateVoucher);
        }

        public CreateVoucherViewModel(Offer offer) : this()
        {
            // Rejects a null offer up front. Only the parameterless constructor leaves Offer null.
            if (offer == null)
            {
                throw new ArgumentNullException(nameof(offer));
            }

            Offer = offer;
        }

        private string countPoints;

        public string CountPoints
        {
            get { return countPoints; }
            private set { Set(ref countPoints, value, nameof(CountPoints)); }
        }

        private string subTitle;

        public string SubTitle
        {
            get { return subTitle; }
            private set { Set(ref subTitle, value, nameof(SubTitle)); }
        }

        public Offer Offer { get; private set; }

        public RelayCommand CreateVoucherCommand { get; private set; }

        public Task OnLoad()
        {
            _endUserLoyaltyService =
                new EndUserLoyaltyService(Dordatro.Mobile.Configuration.Instance.LoyaltyUrl,
                    App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);

            // When Offer is null, the interpolated number is empty and only the points label
            // remains.
            CountPoints = $"{Offer?.Converter.MinimumPoint} {AppResources.Points}";

            SubTitle = string.Format(AppResources.CreateVoucherSubTitle, App.Instance.PersonManager.Person.Loyalty.Points);

            // The comparison works on a nullable minimum. For example, 120 points against a
            // minimum of 100 gives true, and 80 gives false. A null Offer makes the lifted
            // comparison false.
            _canCreateVoucher =
                (App.Instance.PersonManager.Person.Loyalty.Points >= Offer?.Converter.MinimumPoint);
            
            // Without this the bound control keeps the can-execute state it read before OnLoad,
            // which is disabled.
            CreateVoucherCommand.RaiseCanExecuteChanged();
            
            // All the work above is synchronous, so an already completed task is returned.
            return Task.FromResult(default(object));
        }

        private void CreateVoucher()
        {
            UserDialogs.Instance.Confirm(new ConfirmConfig()
            {
                Message = "Etes vous sur de vouloir créer le coupon ?",
                OkText = "Créer mon coupon",
                CancelText = "Annuler",
                Title = "Création d'un coupon",
                OnAction = async result =>
                {
                    if (result)
                    {
                        UserDialogs.Instance.ShowLoading("Création de votre coupon");

                        // An exception from either call hides the loading dialog, shows the error
                        // and leaves the page open.
                        try
                        {
                            await _endUserLoyaltyService.CreateVoucher(Offer.Id);
                            // Reloads the person after spending points, so other screens see the
                            // reduced balance.
                            await App.Instance.PersonManager.RefreshPerson();
                        }
                        catch (Exception)
                        {
                            UserDialogs.Instance.HideLoading();
                            UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
                            return;
                        }

                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.ShowSuccess("Votre coupon est maintenant disponible !", 2000);

                        // Navigation is posted to the main thread because this runs in an async
                        // callback continuation.
                        Device.BeginInvokeOnMainThread(async () => { await App.Instance.PopViewAsync(); });
                    }
                }
            });
        }

        private bool CanCreateVoucher()
        {
            return _canCreateVoucher;
        }
    }
}
