/*
 * Starts the app, moves between pages and manages the signed-in session. Initialization sets up
 * media, app and network configuration, then either warns that the device is offline or picks the
 * first screen (welcome tour or signed-out home view). It then tries to restore a session from the
 * refresh token kept in the file store under "refresh_token". ConfigureRefreshTokenProvider writes
 * that token and builds the PersonManager, and HandleDisconnect blanks it so the next start stays
 * signed out. The navigation helpers expect MainPage to be a NavigationPage or a MasterDetailPage
 * whose Detail is one; any other layout makes the cast throw InvalidCastException.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Branding.Messages;
using Branding.ViewModels.WelcomeTour;
using Branding.Views;
using Branding.Views.WelcomeTour;

using GalaSoft.MvvmLight.Messaging;

using Microsoft.AppCenter.Crashes;

using Plugin.Connectivity;
using Plugin.Media;

using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Dordatro.Mobile.Loyalty;

using Xamarin.Forms;
using Branding.Resources;
using Acr.UserDialogs;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;

namespace Branding
{
    public partial class App
    {
        /// <summary>
        /// Pushes the page on the current navigation stack.
        /// </summary>
        /// <param name="page">Page to push.</param>
        public async Task CreateRootNavigationPage(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            // A bare NavigationPage root takes the push itself; otherwise the push goes to the
            // navigation stack inside the MasterDetailPage's Detail.
            if (MainPage is NavigationPage)
                await ((NavigationPage)MainPage).PushAsync(page);
            else
                await ((NavigationPage)((MasterDetailPage)MainPage).Detail).PushAsync(page);
        }

        /// <summary>
        /// Uses the same MainPage layout rule as CreateRootNavigationPage and returns the page that
        /// was popped.
        /// </summary>
        private async Task<Page> PopNavigation()
        {
            if (MainPage is NavigationPage )
                return await ((NavigationPage)MainPage).PopAsync();
            else
                return await ((NavigationPage)((MasterDetailPage)MainPage).Detail).PopAsync();
        }

        /// <summary>
        /// Leaves only the root page of whichever navigation stack is current.
        /// </summary>
        private async Task PopToRoot()
        {
            if (MainPage is NavigationPage)
                await ((NavigationPage)MainPage).PopToRootAsync();
            else
                await ((NavigationPage)((MasterDetailPage)MainPage).Detail).PopToRootAsync();
        }

        /// <summary>
        /// The caller passes in the provider, and it must not be null.
        /// </summary>
        async Task ConfigureRefreshTokenProvider(IAuthenticationProvider endUserAuthenticationProvider, bool isLoggedWithExternalProvider)
        {
            if (endUserAuthenticationProvider == null) throw new ArgumentNullException(nameof(endUserAuthenticationProvider));
            AuthenticationProvider = endUserAuthenticationProvider;
            // Saving the token here is what lets Initialization rebuild a session on the next
            // start.
            await DependencyService.Get<IFileManager>().WriteString("refresh_token", endUserAuthenticationProvider.RefreshToken);

            // Both services share the same provider and performance collector. The flag is kept on
            // PersonManager so HandleDisconnect knows whether to sign out of the external provider
            // too.
            PersonManager = new PersonManager(
                new EndUserCustomerMasterService(Dordatro.Mobile.Configuration.Instance.CustomerMasterUrl, endUserAuthenticationProvider, PerformanceCollector),
                new EndUserLoyaltyService(Dordatro.Mobile.Configuration.Instance.LoyaltyUrl, endUserAuthenticationProvider, PerformanceCollector),
                isLoggedWithExternalProvider);

            //We refresh the person
            await PersonManager.RefreshPerson();
            // Runs only after the person refresh has completed.
            await RegisterInstallation();
        }

        /// <summary>
        /// Handles the disconnect.
        /// </summary>
        /// <returns>The disconnect.</returns>
        async Task HandleDisconnect()
        {
            // An empty string counts as "no session" in Initialization's IsNullOrEmpty check, so
            // the next start will not try to sign in.
            await DependencyService.Get<IFileManager>().WriteString("refresh_token", string.Empty);

            // The type pattern also skips this step when no IFacebookManager service is
            // registered.
            if (PersonManager.IsLoggedWithExternalProvider && DependencyService.Get<IFacebookManager>() is IFacebookManager facebookManager)
            {
                await facebookManager.Disconnect();
            }

            // The provider is disconnected before the reference is dropped. PersonManager is left
            // as it is.
            await AuthenticationProvider.Disconnect();
            AuthenticationProvider = null;
            // Returns to the signed-out home view, the same screen a fresh start shows.
            SetRootPage(new BrandingPage());
			Messenger.Default.Send(new ShowViewMessage(typeof(ROHomeView)));
        }

        async void Initialization()
        {
            await CrossMedia.Current.Initialize();
            ConfigureApp();
            ConfigureNetworkManager();
            // With no connection, only the offline home view and an alert are shown. Feature
            // flags, the welcome tour and the session restore are all skipped.
            if (!CrossConnectivity.Current.IsConnected)
            {
                CreateRootNavigationPage(new ROHomeView());
                UserDialogs.Instance.Alert(new AlertConfig()
                                                     {
                                                         Message = "Il semble que vous soyez déconnecté du réseau. Veuillez vous reconnecter pour continuer",
                                                         Title = "Erreur réseau"
                                                     });
            }
            else
            {
                var fileManager = DependencyService.Get<IFileManager>();
                // Feature flags are loaded before the first screen is chosen.
                await LoadFeaturesFlipping(fileManager);
                //We check if we have a welcome tour to show
                var welcometourRecord = await fileManager.ReadAllText("welcometour");

                // Any non-empty record means the tour has already been handled, so the home view
                // is shown straight away.
                if (!string.IsNullOrEmpty(welcometourRecord))
                {
                    SetRootPage(new BrandingPage());
					Messenger.Default.Send(new ShowViewMessage(typeof(ROHomeView)));
                }
                else
                {
                    var welcomeTourSteps = await SDKLoyaltyService.GetWelcomeTourSteps();
                    // Null or empty steps fall through to the same home view as a seen tour.
                    if (welcomeTourSteps != null && welcomeTourSteps.Count() > 0)
                    {
                        // The tour's completion callback opens the same home view.
                        CreateRootNavigationPage(
                            new WelcomeTourView
                            {
                                BindingContext = new WelcomeTourViewModel(() =>
                                {
                                    SetRootPage(new BrandingPage());
                                    Messenger.Default.Send(new ShowViewMessage(typeof(ROHomeView)));
                                }) { IsFirstTime = true }
                            });
                    }
                    else
                    {
                        SetRootPage(new BrandingPage());
						Messenger.Default.Send(new ShowViewMessage(typeof(ROHomeView)));
                    }
                }

                //We check the cache
                string refreshToken = await fileManager.ReadAllText("refresh_token");
                // The restore runs after the first screen is chosen, so the signed-out home view
                // shows until HomeView replaces it.
                if (!string.IsNullOrEmpty(refreshToken))
                {
                    UserDialogs.Instance.ShowLoading(AppResources.Connecting);
                    var endUserAuthenticationProvider = new OAuth2UsernamePasswordAuthenticationProvider(Dordatro.Mobile.Configuration.Instance.OAuthUrl,
                                                                                                           Dordatro.Mobile.Configuration.Instance.ClientId,
                                                                                                           Dordatro.Mobile.Configuration.Instance.ClientSecret,
                                                                                                           refreshToken);

                    await endUserAuthenticationProvider.GetAuthentiticationToken().ContinueWith(async task =>
                    {
                        // A failed token request only hides the loading dialog, and the user stays
                        // signed out.
                        if (task.IsFaulted)
                        {
                            UserDialogs.Instance.HideLoading();
                            return;
                        }
                        // Set before OnUserConnecting so the provider is already in place while
                        // that call runs.
                        AuthenticationProvider = endUserAuthenticationProvider;

                        await OnUserConnecting(endUserAuthenticationProvider, false).ContinueWith(t =>
                        {
                            // A continuation from ContinueWith without a scheduler runs on the
                            // thread pool by default, so page and dialog changes are sent to the
                            // main thread. A failed restore, like a refused token, leaves the
                            // signed-out home view.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Clearing both the provider and PersonManager returns the app to
                                // the same state as a never-signed-in start.
                                if (t.IsFaulted)
                                {
                                    AuthenticationProvider = null;
                                    PersonManager = null;
                                    UserDialogs.Instance.HideLoading();
                                    return;
                                }
                                SetRootPage(new BrandingPage());
                                UserDialogs.Instance.HideLoading();
                                Messenger.Default.Send(new ShowViewMessage(typeof(HomeView)));
                            });
                        });
                    });
                }
                else
                {
                    // With no stored token, the external-provider session is also disconnected, to
                    // match the signed-out state.
                    await DependencyService.Get<IFacebookManager>().Disconnect();
                }

                fileManager = null;
            }
        }
    }
}
