using System;
using Plugin.Geolocator;
using Dordatro.MessagingCenter;
using Dordatro.MessagingCenter.Models;
using Dordatro.Mobile.Common;
using Dordatro.Mobile.Services.AppCenter;
using Dordatro.Mobile.Services.Geolocator;
using Dordatro.Mobile.Services.Storage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding
{
	public partial class App : Application
	{
        #region Properties

        public static Action RefreshTextStyleHandler { get; set; }

		public const string ContentPageStyle = "ContentPageStyle";

        #endregion Properties

        #region Constructor and Destructor

        public App()
        {
            InitializeComponent();

            AppCenter.Initialize();

            PreLoad();
        }

        #endregion Constructor and Destructor

        #region Methods

        /// <summary>
        /// Runs from the constructor without being awaited, so startup continues while location is
        /// checked. Every failure is caught here and shown as an alert instead of being thrown.
        /// </summary>
        private static async void PreLoad()
        {
            try
            {
                // Permission is requested both when geolocation is off and when it is on but no
                // position comes back.
                if (!CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    await GeolocatorService.CheckAndRequestForLocationPermission();
                }
                else if (await CrossGeolocator.Current.GetPositionAsync() == null)
                {
                    await GeolocatorService.CheckAndRequestForLocationPermission();
                }
            }
            catch (Exception)
            {
                // Relies on Application.Current.MainPage already being set when the alert is
                // shown.
                await Application.Current.MainPage.DisplayAlert(
                    LocalizationService.Localize("Global_Activation_LocationRequired_Title"),
                    LocalizationService.Localize("Branding_Activation_LocationRequired"),
                    LocalizationService.Localize("Global_Button_OK"));
            }
        }

        #endregion Methods
    }
}
