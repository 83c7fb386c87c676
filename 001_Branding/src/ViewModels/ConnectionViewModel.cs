/*
 * Backs a sign-in screen: the username and password fields feed a connect command that stays
 * disabled until both are filled, and running it calls the base class's connection routine with a
 * success handler and the failure handler defined here. On load it asks the loyalty service for
 * welcome tour steps and exposes whether any exist. The other commands push the sign-up, password
 * reset and welcome tour views.
 */
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using Dordatro.Mobile;
using Xamarin.Forms;
using Branding.Views;
using System.Linq;
using Branding.Views.WelcomeTour;

namespace Branding.ViewModels
{
    public class ConnectionViewModel : SignViewModelBase, ILoadableViewModel
    {
        public RelayCommand ConnectionCommand { get; private set; }

        public RelayCommand SignUpCommand { get; private set; }

        public RelayCommand ResetPasswordCommand { get; private set; }

        public RelayCommand ShowWelcomeTourCommand { get; private set; }

        public string Username
        {
            get { return username; }
            set
            {
                Set("Username", ref username, value);
                // Re-checking here lets a bound button enable as soon as both fields hold text.
                ConnectionCommand.RaiseCanExecuteChanged();
            }
        }

        public string Password
        {
            get { return password; }
            set
            {
                Set("Password", ref password, value);
                ConnectionCommand.RaiseCanExecuteChanged();
            }
        }

        public bool DisplayWelcomeTour { get; private set; }

        public ConnectionViewModel()
        {
            // Only the connect command has a can-execute check; the other three can always run.
            ConnectionCommand = new RelayCommand(Connection, CanConnectionExecute);
            SignUpCommand = new RelayCommand(SignUp);
            ResetPasswordCommand = new RelayCommand(ResetPassword);
            ShowWelcomeTourCommand = new RelayCommand(ShowWelcomeTour);
        }

        public override async Task OnLoad()
        {
            await base.OnLoad();

            // DisplayWelcomeTour starts false and changes only if this lambda runs.
            await NetworkManager.ExecuteNetworkOperationIfPossible(async () =>
            {
                var tourSteps = await App.Instance.SDKLoyaltyService.GetWelcomeTourSteps();

                // Zero steps gives false; one or more gives true.
                DisplayWelcomeTour = tourSteps.Count() != 0;

                // The property uses a plain private setter rather than Set, so the change must be
                // raised by hand.
                RaisePropertyChanged("DisplayWelcomeTour");
            });
        }

        /// <summary>
        /// Reads the backing fields, so either field being null or empty keeps the command
        /// disabled.
        /// </summary>
        private bool CanConnectionExecute() => !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password);

        private async void SignUp()
        {
            await App.Instance.PushViewAsync(new SignUpView());
        }

        private async void ResetPassword()
        {
            await App.Instance.PushViewAsync(new ResetPasswordView());
        }

        private async void ShowWelcomeTour()
        {
            await App.Instance.PushViewAsync(new WelcomeTourView());
        }

        private async void Connection()
        {
            await ConnectionCoreAsync(OnConnectionSuccessAsync, OnConnectionFailAsync);
        }

        /// <summary>
        /// Traite l'évènement déclenché lorsque l'authentification a échouée
        /// </summary>
        /// <param name="authenticationProvider"></param>
        private Task OnConnectionFailAsync(OAuth2UsernamePasswordAuthenticationProvider authenticationProvider)
        {
            // The alert is queued for the main thread and not awaited.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.Instance.MainPage.DisplayAlert("Echec de l'authentification", "Erreur de l'authentification", "Fermer");
            });

            // Returns an already finished task, before the alert has been shown or closed.
            return Task.FromResult((object)null);
        }
    }
}
