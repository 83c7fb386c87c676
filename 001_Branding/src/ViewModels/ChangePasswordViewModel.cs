/*
 * Lets the user change their password through one command that is enabled only while the bound
 * model holds an old password, a new password and a matching confirmation. The constructor wires
 * every model property change to re-check that rule. Running the command shows a loading dialog
 * and sends the model to the customer master service. It then shows success and pops the view, or
 * shows the API error message or a generic error, and finally hides the dialog.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Acr.UserDialogs;
using Branding.Resources;
using Xamarin.Forms;
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;

namespace Branding.ViewModels
{
    using Configuration = Dordatro.Mobile.Configuration;
    public class ChangePasswordViewModel:ViewModelBase
	{
        private ChangePasswordModel changePasswordModel;

        public ChangePasswordViewModel()
        {
            SavePasswordCommand = new RelayCommand(SavePassword, CanSavePassword);

            ChangePasswordModel = new ChangePasswordModel();

            // Each change to any model field makes the command re-run CanSavePassword, so the Save
            // button's enabled state follows what is typed.
            ChangePasswordModel.PropertyChanged += (sender, e) => SavePasswordCommand.RaiseCanExecuteChanged();
        }

        public ChangePasswordModel ChangePasswordModel
        {
            get { return changePasswordModel; }
            set
            {
                Set(ref changePasswordModel, value, "ChangePasswordModel");
            }
        }

        public RelayCommand SavePasswordCommand
        {
            get;
            private set;
        }

        private async void SavePassword()
        {
            UserDialogs.Instance.Loading(AppResources.Saving);

            try
            {
                var service = new EndUserCustomerMasterService(Configuration.Instance.CustomerMasterUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);

                await service.ChangePassword(ChangePasswordModel);

                UserDialogs.Instance.ShowSuccess(AppResources.PasswordChanged, 2000);

                // Navigation is posted to the main thread because the continuation after the await
                // may not be running on it.
                Device.BeginInvokeOnMainThread(async () => await App.Instance.PopViewAsync());
            }
            catch (VeldetixAPIErrorException exception)
            {                
                // When APIError is null the error dialog receives a null message.
                UserDialogs.Instance.ShowError(exception.APIError?.Message, 2000);
            }
            catch (Exception)
            {
                UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
            }

            // Runs after both success and a caught error, closing the loading dialog opened
            // above.
            UserDialogs.Instance.HideLoading();
        }

        private bool CanSavePassword()
        {
            // For example, OldPassword "a" with Password and ConfirmPassword both "b" enables
            // saving, while ConfirmPassword "B" disables it, since string equality is ordinal and
            // case-sensitive.
            return !string.IsNullOrEmpty(ChangePasswordModel.OldPassword) &&
                    !string.IsNullOrEmpty(ChangePasswordModel.Password) &&
                    !string.IsNullOrEmpty(ChangePasswordModel.ConfirmPassword) &&
                    ChangePasswordModel.ConfirmPassword == ChangePasswordModel.Password;
        }
    }
}
