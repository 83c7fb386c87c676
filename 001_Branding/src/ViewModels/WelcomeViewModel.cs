/*
 * Welcome screen model exposing the application name, a fixed French description and two commands
 * that push the connection page or the sign-up page.
 */
using Branding.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Branding.ViewModels
{
    public class WelcomeViewModel
    {
        public WelcomeViewModel()
        {
            ConnectionCommand = new RelayCommand(Connection);

            SignUpCommand = new RelayCommand(SignUp);

            AppDescription = "Bienvenue dans application de fidélité !";
            ApplicationName = App.Instance.ApplicationName;
        }

        public RelayCommand ConnectionCommand { get; private set; }

        public RelayCommand SignUpCommand { get; private set; }

        public string AppDescription { get; private set; }

        public string ApplicationName { get; private set; }

        /// <summary>
        /// ConfigureAwait(false) means any code after the await may resume off the UI thread.
        /// Nothing follows the await here.
        /// </summary>
        private async void Connection()
        {
            await App.Instance.PushViewAsync(new ConnectionView()).ConfigureAwait(false);
        }

        private async void SignUp()
        {
            await App.Instance.PushViewAsync(new SignUpView());
        }
    }
}
