/*
 * Loads feature-flipping parameters into FeaturesFlipping. It reads a cached JSON file and
 * refetches from the parameters service when that file is empty, unreadable or older than two
 * hours. Separately, it registers the device installation once. With no saved installation file
 * and a non-empty device token, it registers with the installation service, adds the returned
 * contact id to the person's mobile app and pushes that to the customer master service before
 * saving the file. With a saved file, it only sends a changed device token. Installation errors
 * are all swallowed, so a failure before the write leaves no file and the next call starts over.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Branding.Models;
using Newtonsoft.Json;
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Dordatro.Mobile.Mobile;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace Branding
{
    public partial class App : Application
    {
        public async Task LoadFeaturesFlipping(IFileManager fileManager)
        {
            var featureFlippingContent = await fileManager.ReadAllText(FeatureFlippingFileName);

            FeatureFlippingSettings featureFlippingSettings = null;

            // An empty read is treated as a first run: the settings are fetched from the server
            // and written to the file stamped with the current UTC time.
            if (string.IsNullOrEmpty(featureFlippingContent))
            {
                featureFlippingSettings = new FeatureFlippingSettings
                {
                    FeatureFlippings = await LoadFeaturesFlippingFromServer()
                };
                featureFlippingSettings.LastUpdate = DateTime.UtcNow;
                await fileManager.WriteString(FeatureFlippingFileName, JsonConvert.SerializeObject(featureFlippingSettings));
            }
            else
            {
                try
                {
                    featureFlippingSettings = JsonConvert.DeserializeObject<FeatureFlippingSettings>(featureFlippingContent);
                }
                catch (Exception)
                {
                    // Unparseable content becomes settings dated one year back, which forces the
                    // two-hour check below to refetch; FeatureFlippings stays unset until that
                    // fetch fills it.
                    featureFlippingSettings = new FeatureFlippingSettings{ LastUpdate = DateTime.UtcNow.AddYears(-1) };
                }

                // The cache lives two hours: a file stamped 10:00 UTC is reused until 12:00, and
                // the first call after that refetches and rewrites it.
                if (featureFlippingSettings.LastUpdate < DateTime.UtcNow.AddHours(-2))
                {
                    featureFlippingSettings.FeatureFlippings = await LoadFeaturesFlippingFromServer();
                    featureFlippingSettings.LastUpdate = DateTime.UtcNow;
                    await fileManager.WriteString(FeatureFlippingFileName, JsonConvert.SerializeObject(featureFlippingSettings));
                }
            }

            FeaturesFlipping = featureFlippingSettings.FeatureFlippings;
        }

        /// <summary>
        /// Fetches the parameter list from the mobile URL using the SDK authentication provider;
        /// there is no error handling here, so exceptions propagate to LoadFeaturesFlipping.
        /// </summary>
        private async Task<IEnumerable<ParameterValue>> LoadFeaturesFlippingFromServer()
        {
            var parametersValues = await new ParametersValuesService(
                    Dordatro.Mobile.Configuration.Instance.MobileUrl,
                    SDKAuthenticationProvider,
                    PerformanceCollector)
                .GetParameters();
            return parametersValues.List;
        }

        private async Task RegisterInstallation()
        {
            var fileManager = DependencyService.Get<IFileManager>();

            var appDeviceInformation = DependencyService.Get<Branding.Extensions.IDeviceInformation>();

            try
            {
                var installationFileContent = await fileManager.ReadAllText("installation.json");

                // With no saved installation, registration happens only once a device token
                // exists; without one nothing is written, so a later call tries again.
                if (string.IsNullOrEmpty(installationFileContent))
                {
                    if (!string.IsNullOrEmpty(appDeviceInformation.GetDeviceToken()))
                    {
                        var globalize = DependencyService.Get<ILocalize>();
                        var culture = globalize.GetCurrentCultureInfo();

                        var installationService = new InstallationService(Dordatro.Mobile.Configuration.Instance.MobileUrl, 
                            SDKAuthenticationProvider, 
                            PerformanceCollector);

                        var appName = "Branding"; 
 
                        // The reported version is the assembly version of the assembly containing
                        // App.
                        var appVersion = typeof(App).GetTypeInfo().Assembly.GetName().Version.ToString();
                        var id = appDeviceInformation.GetApplicationIdentifier(); 
                        var token = appDeviceInformation.GetDeviceToken();
                        var handle = appDeviceInformation.GetApplicationId();
                        var timeZoneId = TimeZoneInfo.Local.StandardName;

                        // Android is only the starting value; the branches below overwrite it or
                        // throw for any other platform, and the outer catch swallows that, so such
                        // platforms never register.
                        var platform = MobilePlatform.Android;

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            platform = MobilePlatform.Android;
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            platform = MobilePlatform.IOS;
                        }
                        else
                        {
                            throw new Exception(string.Format("Unknown RuntimePlatform {0}", Device.RuntimePlatform));
                        }

                        var newInstallation = await installationService.RegisterNewInstallation(
                            appName,
                            appVersion, 
                            id, 
                            token,
                            handle,
                            platform,
                            timeZoneId);

                        // The order matters: the contact id is added locally, then sent to
                        // customer master using AuthenticationProvider rather than the SDK
                        // provider, and only then is installation.json written. A failure in
                        // between leaves no file, so a later call registers a new installation
                        // again.
                        this.PersonManager.Person.MobileApp.MobileContactIds.Add(newInstallation.ContactId);

                        var customerMasterService = new EndUserCustomerMasterService(Dordatro.Mobile.Configuration.Instance.CustomerMasterUrl, 
                                AuthenticationProvider,
                                PerformanceCollector);

                        await customerMasterService.UpdateMobileContactIds(Dordatro.Mobile.Configuration.Instance.Brand, PersonManager.Person.MobileApp);

                        await fileManager.WriteString("installation.json", JsonConvert.SerializeObject(newInstallation));
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(installationFileContent))
                    {
                        var savedInstallation = JsonConvert.DeserializeObject<MobileInstallation>(installationFileContent);

                        // Only a token change triggers a server update, keyed by the saved
                        // installation id, after which the file is rewritten with the new token.
                        if (savedInstallation.DeviceToken != appDeviceInformation.GetDeviceToken())
                        {
                            savedInstallation.DeviceToken = appDeviceInformation.GetDeviceToken();

                            var installationService = new InstallationService(Dordatro.Mobile.Configuration.Instance.MobileUrl,
                                SDKAuthenticationProvider,
                                PerformanceCollector);

                            await installationService.UpdateInstallation(savedInstallation.Id, savedInstallation.DeviceToken);

                            await fileManager.WriteString("installation.json", JsonConvert.SerializeObject(savedInstallation));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
