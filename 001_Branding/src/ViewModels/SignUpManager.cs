/*
 * Signs a user in through an external provider, Facebook here, and sends them either into the app
 * or to a sign-up form. A lazily created singleton holds state for that flow: sign-up information,
 * sign-up fields, stores, organization and error text. OnConnectedWithFB checks the Facebook
 * result, then hands the token and a callback that builds the sign-up information to
 * OnConnectWithExternalProvider. That method asks the server for a token. On success it hands the
 * provider to App and navigates home. An invalid_grant error loads sign-up data, runs the callback
 * and pushes the sign-up form. Any other failure hides the loader and shows an alert.
 */
using Branding.Controls;
using Branding.Messages;
using Branding.Resources;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Xamarin.Forms;

namespace Branding.ViewModels
{
    using Configuration = Dordatro.Mobile.Configuration;
    /// <summary>
    /// Used for token for business
    /// https://developers.facebook.com/docs/ios/graph?locale=en_US#accesstokens
    /// https://developers.facebook.com/docs/ios/graph?locale=en_US#accesstokens
    /// tutorial:http://www.c-sharpcorner.com/article/facebook-login-using-xamarin-forms/
    /// </summary>
    public class SignUpManager
    {
        /// <summary>
        /// Created on the first read of Instance. The private constructor makes Instance the only
        /// way to obtain it.
        /// </summary>
        static SignUpManager _instance;

        private SignUpManager() { }

        public static SignUpManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SignUpManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Assigned only by the onSignup callback, just before the sign-up form is pushed. For
        /// Facebook it is a FacebookSignUpInformation whose AdditionalData carries the profile
        /// values.
        /// </summary>
        public SignUpInformationBase SignUpInformation
        {
            get;
            set;
        }

        /// <summary>
        /// Filled from the customer master service only on the invalid_grant path, together with
        /// Stores.
        /// </summary>
        public IEnumerable<SignUpField> SignUpFields
        {
            get;
            set;
        }

        public Organization Organization
        {
            get;
            set;
        }

        public IEnumerable<Store> Stores
        {
            get;
            set;
        }

        public string LoginError
        {
            get;
            set;
        }

        public string PasswordError
        {
            get;
            set;
        }

        public async void OnConnectedWithFB(FacebookConnectionResult facebookConnectionResult)
        {
            // The loader shown here is hidden in this method when the token is missing, and
            // otherwise by OnConnectWithExternalProvider.
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(AppResources.Connecting);

            if (facebookConnectionResult == null || string.IsNullOrEmpty(facebookConnectionResult.AccessToken))
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                Acr.UserDialogs.UserDialogs.Instance.Alert(AppResources.UnableToLoginWithFacebook, AppResources.LoginError, "Ok");
                return;
            }

            // The lambda runs only when the server rejects the token with invalid_grant, so
            // profile values are copied into SignUpInformation only for users sent to sign up.
            await OnConnectWithExternalProvider(AuthenticationProviderName.Facebook, facebookConnectionResult.AccessToken, () =>
            {
                SignUpInformation = new FacebookSignUpInformation(facebookConnectionResult.AccessToken)
                {
                    ExternalId = facebookConnectionResult.Profile.TokenForBusiness
                };
                SignUpInformation.AdditionalData.Add("email", facebookConnectionResult.Profile.Email);
                SignUpInformation.AdditionalData.Add("firstName", facebookConnectionResult.Profile.Firstname);
                SignUpInformation.AdditionalData.Add("lastName", facebookConnectionResult.Profile.Lastname);
                SignUpInformation.AdditionalData.Add("avatar", facebookConnectionResult.Profile.AvatarUrl);
                SignUpInformation.AdditionalData.Add("facebookTokenForBusiness", facebookConnectionResult.Profile.TokenForBusiness);
            });
        }

        /// <summary>
        /// onSignup runs after fields and stores load and before the form is pushed. By the time
        /// SignUpFormView appears, SignUpInformation, SignUpFields and Stores are all set on the
        /// singleton.
        /// </summary>
        private async Task OnConnectWithExternalProvider(AuthenticationProviderName authenticationProvider, string externalToken, Action onSignup)
        {
            // The grant type is derived from the provider name, and the external token is sent as
            // the credential. The URL, client id and secret come from configuration.
            var provider = new OAuth2ExternalProvividerAuthenticationProvider(Configuration.Instance.OAuthUrl,
                    Configuration.Instance.ClientId,
                    Configuration.Instance.ClientSecret,
                    AuthenticationProviderHelper.GetGrantType(authenticationProvider),
                    externalToken);
            try
            {
                // Test if connection works (if already signup, this token should be valid onto our server)
                await provider.GetAuthentiticationToken();

                // The continuation may run off the UI thread, so the root page change and
                // navigation are marshalled to the main thread.
                // A faulted OnUserConnecting is thrown on to the catch below instead of going home.
                await App.Instance.OnUserConnecting(provider, true).ContinueWith((t) =>
                {
                    // The loader is hidden before the result is checked, so it is cleared even
                    // when OnUserConnecting failed.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    t.GetAwaiter().GetResult();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.Instance.SetRootPage(new BrandingPage());
                        Messenger.Default.Send<ShowViewMessage>(new ShowViewMessage(typeof(Branding.Views.HomeView)));
                    });
                });
            }
            catch (OAuth2AuthenticationException ox)
            {
                // Only invalid_grant, compared case-insensitively, is treated as a user who has
                // not signed up yet. Other OAuth errors get the generic alert.
                if ("invalid_grant".Equals(ox.Error, StringComparison.CurrentCultureIgnoreCase))
                {
                    try
                    {
                        // Both loads must succeed, or onSignup is skipped and an alert replaces
                        // the form. Fields are stored before stores are fetched, so a failure on
                        // stores leaves the new SignUpFields next to the previous Stores.
                        var signupFields = await App.Instance.SDKCustomerMasterService.GetsSignUpFields();

                        SignUpManager.Instance.SignUpFields = signupFields;

                        var stores = await App.Instance.SDKCustomerMasterService.GetStores();
                        SignUpManager.Instance.Stores = stores;
                    }
                    catch (Exception)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        // BeginInvokeOnMainThread only queues the alert, so the method returns
                        // before the user dismisses it.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await App.Instance.MainPage.DisplayAlert("Echec de l'authentification", "Erreur de l'authentification", "Fermer");
                        });
                        return;
                    }

                    onSignup?.Invoke();

                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                    // An exception from this push is thrown out of the catch block, not into the
                    // sibling catch, and reaches OnConnectedWithFB.
                    await App.Instance.PushViewAsync(new Views.SignUpFormView());
                }
                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        await App.Instance.MainPage.DisplayAlert("Echec de l'authentification", "Erreur de l'authentification", "Fermer");
                    });
                }
            }
            catch (Exception)
            {
                // Handles any non-OAuth failure of the token request, and any such fault rethrown
                // from OnUserConnecting through the continuation.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.Instance.MainPage.DisplayAlert("Echec de l'authentification", "Erreur de l'authentification", "Fermer");
                });
            }
        }
    }
}
