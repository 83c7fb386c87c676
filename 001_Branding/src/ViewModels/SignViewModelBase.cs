/*
 * Shared base for sign-in view models that shows or hides the external login buttons from feature
 * flags and runs a username/password OAuth2 login. OnLoad must run before the visibility flags
 * hold their configured values. Derived classes set username and password, then call
 * ConnectionCoreAsync with success and failure callbacks. OnConnectionSuccessAsync matches the
 * success callback's signature: it hands the provider to the app and then opens the home view.
 */
using Acr.UserDialogs;
using Branding.Configuration;
using Branding.Controls;
using Branding.Messages;
using Branding.Resources;
using Branding.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;
using Dordatro.Mobile;
using Xamarin.Forms;

namespace Branding.ViewModels
{
    public class SignViewModelBase : ViewModelBase, ILoadableViewModel
    {
        /// <summary>
        /// Derived classes set these before calling ConnectionCoreAsync, which reads them only when
        /// it builds the provider.
        /// </summary>
        protected string username;
        protected string password;

        protected SignViewModelBase()
        {
            // Facebook results are handled by the shared SignUpManager singleton, not by this view
            // model.
            this.ConnectWithFBCommand = new RelayCommand<FacebookConnectionResult>(SignUpManager.Instance.OnConnectedWithFB);
        }

        public RelayCommand<FacebookConnectionResult> ConnectWithFBCommand { get; private set; }

        public RelayCommand ConnectWithMSAccountCommand { get; private set; }

        public bool FacebookConnectButtonIsVisible { get; private set; }

        public bool MicrosoftConnectButtonIsVisible { get; private set; }

        public bool VeldetixConnectIsVisible { get; private set; }

        public virtual Task OnLoad()
        {
            var configuration = DependencyService.Get<Branding.Configuration.IConfigurationReader>().ReadConfiguration();

            this.FacebookConnectButtonIsVisible = configuration.FeatureFlags.IsFacebookLoginEnabled;
            this.MicrosoftConnectButtonIsVisible = configuration.FeatureFlags.IsMicrosoftLoginEnabled;
            this.VeldetixConnectIsVisible = configuration.FeatureFlags.IsVeldetixLoginEnabled;

            // The setters are plain auto-properties that raise no notification, so bindings see
            // the new values only through these calls.
            this.RaisePropertyChanged(nameof(this.FacebookConnectButtonIsVisible));
            this.RaisePropertyChanged(nameof(this.MicrosoftConnectButtonIsVisible));
            this.RaisePropertyChanged(nameof(this.VeldetixConnectIsVisible));

            // No asynchronous work happens here, so an already completed task is returned.
            return Task.FromResult<object>(null);
        }

        protected async Task ConnectionCoreAsync(Func<OAuth2UsernamePasswordAuthenticationProvider, Task> onSuccess, Func<OAuth2UsernamePasswordAuthenticationProvider, Task> onFailure)
        {
            UserDialogs.Instance.ShowLoading(AppResources.Connecting);

            try
            {
                var authenticationProvider = new OAuth2UsernamePasswordAuthenticationProvider(
                    Dordatro.Mobile.Configuration.Instance.OAuthUrl,
                    Dordatro.Mobile.Configuration.Instance.ClientId,
                    Dordatro.Mobile.Configuration.Instance.ClientSecret,
                    this.username,
                    this.password);

                // ContinueWith returns a Task<Task>; Unwrap makes this await wait for onSuccess or
                // onFailure to finish, and brings their errors to the catch below.
                await authenticationProvider.GetAuthentiticationToken().ContinueWith(async (token) =>
                {
                    // A faulted token request goes to onFailure instead of throwing. Errors thrown
                    // by either callback reach the catch below. The loading dialog is hidden
                    // before onFailure runs.
                    if (token.IsFaulted)
                    {
                        UserDialogs.Instance.HideLoading();
                        await onFailure.Invoke(authenticationProvider);
                    }
                    else
                    {
                        await onSuccess.Invoke(authenticationProvider);
                    }
                }).Unwrap();
            }
            catch (Exception)
            {
                // The exception is not rethrown, so the caller's await completes normally. The
                // alert is posted to the main thread because this code may resume on a pool thread
                // after ContinueWith.
                UserDialogs.Instance.HideLoading();

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.Instance.MainPage.DisplayAlert("Echec de l'authentification", "Erreur de l'authentification", "Fermer");
                });
            }

            // This runs after success and after a handled failure, so the dialog is closed
            // whichever path ran.
            UserDialogs.Instance.HideLoading();
        }

        protected async Task OnConnectionSuccessAsync(OAuth2UsernamePasswordAuthenticationProvider authenticationProvider)
        {
            // The continuation runs whether OnUserConnecting succeeded or faulted; a fault is
            // thrown on to the caller, and only a success opens the home screen.
            await App.Instance.OnUserConnecting(authenticationProvider).ContinueWith((t) =>
            {
                UserDialogs.Instance.HideLoading();
                t.GetAwaiter().GetResult();

                // The UI work is marshalled to the main thread. The message is sent only after
                // BrandingPage has become the root page.
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.Instance.SetRootPage(new BrandingPage());
                    Messenger.Default.Send(new ShowViewMessage(typeof(HomeView)));
                });
            });
        }
    }
}
