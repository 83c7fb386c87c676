/*
 * Drives the reset-password form: the user name is bound to Username, and ChangePasswordCommand
 * sends it to the customer service. The command stays disabled until a UsernameValidator is
 * assigned, and after that it is enabled only while the validator reports valid input and the
 * network is available. The validator's IsValidChanged event makes the command re-check this. On
 * success the app pushes the success page with the email returned by the service. On an API error
 * the message is shown through the validator and the user stays on the form.
 */
using Branding.Behaviors;
using Branding.Resources;
using Branding.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Threading.Tasks;
using TAPT = System.Threading.Tasks.Task;

namespace Branding.ViewModels
{
    public class ResetPasswordViewModel : ViewModelBase
    {
        private string _username;
        private bool _isLoading;
        /// <summary>
        /// Assigned from outside through UsernameValidator; it stays null until then, which keeps
        /// the command disabled.
        /// </summary>
        private UsernameValidator usernameValidator;

        public ResetPasswordViewModel()
        {
            ChangePasswordCommand = new RelayCommand(ChangePassword, CanChangePassword);
        }

        #region Properties
        public string Username
        {
            get { return _username; }
            set { Set(ref _username, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { Set(ref _isLoading, value); }
        }

        public RelayCommand ChangePasswordCommand { get; private set; }

        public UsernameValidator UsernameValidator

        {
            get
            { return usernameValidator; }
            set
            {
                // The handler is attached only when Set reports a real change, so assigning the
                // same instance again does not subscribe twice.
                if (Set(ref usernameValidator, value))
                {
                    usernameValidator.IsValidChanged += OnUsernameValidatorIsValidChanged;
                }
            }
        }



        #endregion


        private async void ChangePassword()
        {
            // IsLoading is cleared on both the error path and the success path.
            IsLoading = true;
            Dordatro.Mobile.CustomerMaster.ResetPasswordResult result = null;
            try
            {
                result = await App.Instance.SDKCustomerMasterService.ResetPassword(Username);
            }
            catch (Dordatro.Mobile.VeldetixAPIErrorException ex)
            {
                UsernameValidator.ErrorMessage = ex.APIError.Message;
                IsLoading = false;
                return;
            }

            await App.Instance.PushViewAsync(new ResetPasswordSuccessView(result.Email));
            IsLoading = false;


        }

        private bool CanChangePassword()
        {
            if (usernameValidator == null)
            {
                return false;
            }
            return UsernameValidator.IsValid && NetworkManager.IsNetworkAvailable();
        }



        private void OnUsernameValidatorIsValidChanged(object sender, EventArgs e)
        {
            ChangePasswordCommand.RaiseCanExecuteChanged();
        }








    }
}
