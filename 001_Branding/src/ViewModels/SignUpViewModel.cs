/*
 * Drives the sign-up step where the user picks a login and password. Both fields write through to
 * the shared SignUpManager information, and GoNextCommand is re-evaluated after each field change,
 * each validator event and the end of loading. OnLoad leaves the view when there is no network.
 * Otherwise it creates or reuses the sign-up information, restores the fields and validator
 * messages, and fetches the lists once. GoNext hands the credentials to the base connection
 * routine along with success and failure callbacks.
 */
using System;
using Acr.UserDialogs;

using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using System.Runtime.CompilerServices;
using Branding.Behaviors;
using System.Threading.Tasks;
using Branding.Models;
using System.Collections.Generic;
using Dordatro.Mobile.CustomerMaster;
using System.Linq;
using Branding.Messages;
using GalaSoft.MvvmLight.Messaging;
using Branding.ViewModels;
using Branding.Views;
using Branding.Resources;
using Dordatro.Mobile;

namespace Branding.ViewModels
{
    public class SignUpViewModel : SignViewModelBase
    {
	
		/// <summary>
		/// True while OnLoad fetches the lists, and CanGoNext blocks going on until it is false
		/// again.
		/// </summary>
		private bool isSignupFieldLoading;

		private UsernameValidator usernameValidator;
		private PasswordValidator passwordValidator;

		public SignUpViewModel()
		{
			GoNextCommand = new RelayCommand(GoNext, CanGoNext);
		}

		public bool IsSignUpFieldsLoading
		{
			get
			{
				return isSignupFieldLoading;
			}
			set
			{
				Set<bool>(ref isSignupFieldLoading, value);
			}
		}

        public RelayCommand GoNextCommand { get; set; }

		public string Login
		{
			get
			{
				return username;
			}

			// The value is copied into the shared sign-up information, which must already be a
			// VeldetixSignUpInformation; OnLoad installs one before it sets this property.
			set
			{
				Set<string>(ref username, value);
				((VeldetixSignUpInformation)SignUpManager.Instance.SignUpInformation).ExternalId.Login = value;
				GoNextCommand.RaiseCanExecuteChanged();
			}
		}

		public string Password
		{
			get
			{
				return password;
			}

			set
			{
				Set<string>(ref password, value);
				((VeldetixSignUpInformation)SignUpManager.Instance.SignUpInformation).ExternalId.Password = value;
				GoNextCommand.RaiseCanExecuteChanged();
			}
		}

		public UsernameValidator UsernameValidator
		{
			get
			{
				return usernameValidator;
			}
			set
			{
				// Detaching from the old validator before attaching to the new one stops a
				// replaced validator from still triggering checks, and keeps the handler from
				// being added twice.
				if(usernameValidator != null)
				{
					usernameValidator.IsValidChanged -= OnValidatorIsValidChanged;
				}

				usernameValidator = value;

				if(usernameValidator != null)
				{
					usernameValidator.IsValidChanged += OnValidatorIsValidChanged;
				}
				RaisePropertyChanged("UsernameValidator");
			}
		}

		public PasswordValidator PasswordValidator
		{
			get
			{
				return passwordValidator;
			}
			set
			{
				if (passwordValidator != null)
				{
					passwordValidator.IsValidChanged -= OnValidatorIsValidChanged; 
				}

				passwordValidator = value;

				if (passwordValidator != null)
				{
					passwordValidator.IsValidChanged += OnValidatorIsValidChanged;
				}
                RaisePropertyChanged("PasswordValidator");
			}
		}

		public async override Task OnLoad()
		{
			if(!NetworkManager.IsNetworkAvailable())
			{
				Messenger.Default.Send<NoNetworkMessage>(new NoNetworkMessage());
				await App.Instance.PopViewAsync();
			}
			else
			{
				await base.OnLoad();
				IsSignUpFieldsLoading = true;

				// The as-cast gives null both when nothing was stored and when another kind of
				// information was stored, and either case starts a fresh object with default
				// messages.
				VeldetixSignUpInformation signUpInformation = SignUpManager.Instance.SignUpInformation as VeldetixSignUpInformation;

				if(signUpInformation == null)
				{
					signUpInformation = new VeldetixSignUpInformation();
					SignUpManager.Instance.SignUpInformation = signUpInformation;
					// Both validators are used here without null checks, so they must be assigned
					// before OnLoad runs.
					UsernameValidator.ErrorMessage = string.Format(AppResources.FieldRequired, "Identifiant");
					PasswordValidator.ErrorMessage = AppResources.InvalidPasswordFormat;
				}
				else
				{
					// When the user comes back to this view, the messages saved in the manager
					// replace the defaults.
					PasswordValidator.ErrorMessage = SignUpManager.Instance.PasswordError;
					UsernameValidator.ErrorMessage = SignUpManager.Instance.LoginError;
				}

				// These assignments come after the information is installed, because the setters
				// write back into it.
				Password = signUpInformation.ExternalId.Password;
				Login = signUpInformation.ExternalId.Login;

				// Each list is fetched only when absent or empty, so coming back to this view
				// reuses what was loaded; the order of the three calls does not matter. A failed
				// call is shown, and the form can still go on.
				try
				{
					if(SignUpManager.Instance.SignUpFields == null || SignUpManager.Instance.SignUpFields.Count() == 0)
					{
						IEnumerable<SignUpField> signUpFields = await App.Instance.SDKCustomerMasterService.GetsSignUpFields();
						SignUpManager.Instance.SignUpFields = signUpFields;
					}

					if(SignUpManager.Instance.Organization == null)
					{
						Organization organization = await App.Instance.SDKCustomerMasterService.GetOrganization();
						SignUpManager.Instance.Organization = organization;
					}

					if (SignUpManager.Instance.Stores == null || SignUpManager.Instance.Stores.Count() == 0)
					{
						IEnumerable<Store> stores = await App.Instance.SDKCustomerMasterService.GetStores();
						SignUpManager.Instance.Stores = stores;
					}
				}
				catch (Exception)
				{
					UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
				}

				// The flag is cleared even when a fetch failed. The command is then re-evaluated
				// by hand, since the setter only raises a property change.
				IsSignUpFieldsLoading = false;
				GoNextCommand.RaiseCanExecuteChanged();
			}
		}

		private async void GoNext()
		{
			await ConnectionCoreAsync(OnConnectionSuccessAsync, OnConnectionFailAsync);
		}

		private Task OnConnectionFailAsync(OAuth2UsernamePasswordAuthenticationProvider authenticationProvider)
		{
			Device.BeginInvokeOnMainThread(async () => {
				await App.Instance.PushViewAsync(new SignUpFormView());
			});

			// The push is posted to the main thread and not awaited, so this task is already
			// complete before navigation happens.
			return Task.FromResult<object>(null);
		}

        private bool CanGoNext()
		{
			bool userValidatorValid = false;
			if(UsernameValidator != null)
			{
				userValidatorValid = UsernameValidator.IsValid;
			}

			bool passwordValidatorValid = false;
			if (PasswordValidator != null)
			{
				passwordValidatorValid = PasswordValidator.IsValid;
			}

			// A missing validator counts as invalid, so the command stays disabled until both
			// validators are set and valid and loading is over.
			return !isSignupFieldLoading && userValidatorValid &&  passwordValidatorValid;
        }

		private void OnValidatorIsValidChanged(object sender, EventArgs e)
		{
			GoNextCommand.RaiseCanExecuteChanged();
		}
	}
}
