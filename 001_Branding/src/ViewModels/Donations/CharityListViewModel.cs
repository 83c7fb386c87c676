/*
 * Builds a web address for the charity donation page and opens it outside the app when
 * MakeDonationCommand runs. MakeDonation reads the configuration through DependencyService, takes
 * a token and refresh token from an authentication provider, and packs them with the primary
 * colour and a return scheme into URL path segments. OnLoad only awaits LoadCharities, which
 * returns an already completed task, so Charities stays empty.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Branding.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Xamarin.Forms;

namespace Branding.ViewModels.Donations
{
    public class CharityListViewModel : ViewModelBase, ILoadableViewModel
    {
        // Constructor
        public CharityListViewModel()
        {
            Charities = new ObservableCollection<CharityWrapper>();
            // Bound to MakeDonation, which is async void, so the command returns before the page
            // is opened.
            MakeDonationCommand = new RelayCommand(MakeDonation);
        }

        public ObservableCollection<CharityWrapper> Charities { get; private set; }

        public RelayCommand MakeDonationCommand { get; private set; }

        public string CurrentAccountlabel { get; private set; }

        public async Task OnLoad()
        {
            await LoadCharities();
        }


        /// <summary>
        /// Loads the charities.
        /// </summary>
        private Task LoadCharities()
        {
            return Task.FromResult(default(object));
        }

        private async void MakeDonation()
        {
            var config = Xamarin.Forms.DependencyService.Get<Branding.Configuration.IConfigurationReader>().ReadConfiguration();
                    
            // Prefers AuthenticationProvider and falls back to SDKAuthenticationProvider only when
            // the first is null.
            var provider = (App.Instance.AuthenticationProvider != null) ? App.Instance.AuthenticationProvider : App.Instance.SDKAuthenticationProvider;
            var token = await provider.GetAuthentiticationToken();
            var refreshToken = provider.RefreshToken;
            // Removes every '#', so a colour such as "#1A2B3C" becomes "1A2B3C" and can sit in a
            // path segment.
            var color = config.PrimaryColor.Replace("#", "");

            var changeScheme = string.Empty;
            if (Device.RuntimePlatform != Device.Android)
            {
                // Appends the percent-encoded form of "://". A scheme "myapp" becomes
                // "myapp%3A%2F%2Fcharities/", so it stays in one segment. On Android the segment
                // is left empty.
                changeScheme = config.UrlScheme + "%3A%2F%2Fcharities/";
            }

            if(string.IsNullOrEmpty(refreshToken))
            {
                // Puts a placeholder in the refresh-token segment so it is never empty and the
                // segments after it keep their positions.
                refreshToken = "nop";
            }

            // Placeholder {5}, the loyalty base URL, comes first in the result even though it is
            // the last argument. Segments {0} to {4} follow in argument order.
            Device.OpenUri(new System.Uri(string.Format("{5}/starter/charities/{0}/{1}/{2}/{3}/{4}", 
                    token,
                    refreshToken,
                    color,
                    "FFFFFF",
                    changeScheme,
                    Dordatro.Mobile.Configuration.Instance.LoyaltyMobileUrl
                )));    
        }
    }
}
