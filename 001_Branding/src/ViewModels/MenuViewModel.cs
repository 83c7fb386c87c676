/*
 * Drives the app menu: it reads the branding configuration for the title, decides which loyalty
 * entries and whether the store locator appear, and turns menu selections into view-change
 * messages. PrepareMenu runs once from the constructor and again on every RefreshMenuMessage.
 * ShowVouchers and ShowAdvantages are only ever set to true and are never reset. ShowPageCommand
 * resolves a page type, per platform if needed, swaps the home page for a read-only one when there
 * is no authentication provider, and sends a ShowViewMessage.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Branding.Views;
using Dordatro.Mobile;
using Branding.Messages;
using System.Threading.Tasks;
using Branding.Models;

namespace Branding.ViewModels
{
  public class MenuViewModel : GalaSoft.MvvmLight.ViewModelBase
  {
    #region Properties

    public string Title{ get; private set; }

    public bool ShowVouchers{ get; private set; }
    public bool ShowAdvantages{ get; private set; }
    public bool ShowStoreLocator { get; private set; }

    public RelayCommand<object> ShowPageCommand { get; private set; }

    #endregion

    #region Constructor

    public MenuViewModel()
    {
      this.ShowVouchers = false;
      this.ShowAdvantages = false;

      this.ShowPageCommand = new RelayCommand<object>(ShowPage, CanShowPage);

      this.MessengerInstance.Register<RefreshMenuMessage>(this, OnRefreshMenuMessage);

      // Not awaited, so the constructor returns before the store lookup finishes, and
      // ShowStoreLocator is raised later through its property-changed event.
      PrepareMenu();
    }

    /// <summary>
    /// Messenger handlers return void, so this must be async void to await the refresh.
    /// </summary>
    private async void OnRefreshMenuMessage(RefreshMenuMessage message)
    {
      await this.PrepareMenu();
    }

    private async Task PrepareMenu()
    {
      Branding.Configuration.BrandingConfiguration bc = Xamarin.Forms.DependencyService.Get<Branding.Configuration.IConfigurationReader>().ReadConfiguration();

      this.Title = bc.ApplicationName;
      this.RaisePropertyChanged("Title");

      // Without a person manager or loyalty program only the title is updated, and the three flags
      // keep their earlier values.
      if (Branding.App.Instance.PersonManager != null
          && Branding.App.Instance.PersonManager.LoyaltyProgram != null)
      {

        if (Branding.App.Instance.PersonManager.LoyaltyProgram.UnitType == Dordatro.Mobile.Loyalty.LoyaltyUnitType.Points)
        {
          this.ShowVouchers = true;
          this.RaisePropertyChanged("ShowVouchers");
        }
        else
        {
          this.ShowAdvantages = true;
          this.RaisePropertyChanged("ShowAdvantages");
        }

        var stores = await Branding.App.Instance.SDKCustomerMasterService.GetStores();
        // The locator shows only when at least one store comes back; an empty list gives false.
        this.ShowStoreLocator = stores.Count() != 0;
        this.RaisePropertyChanged("ShowStoreLocator");
      }
    }

    private void ShowPage(object pageType)
    {
      Type pt = null;
      // The parameter is either a Type or an OnPlatform<Type> whose entry for the current platform
      // is taken; on any other platform pt stays null.
      if (pageType is Type)
        pt = (Type)pageType;
      else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
        pt = ((OnPlatform<Type>)pageType).Android;
      else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
        pt = ((OnPlatform<Type>)pageType).iOS;

      //Chesk if we are in read only mode

      if (pt == typeof(Views.HomeView)
          && Branding.App.Instance.AuthenticationProvider == null)
      {
        pt = typeof(Views.ROHomeView);
      }
      MessengerInstance.Send(new ShowViewMessage(pt));
    }

    private bool CanShowPage(object pageType)
    {
      // With no authentication provider, only these four page types are enabled; with one, any
      // parameter is. An OnPlatform parameter never equals a Type, so it is enabled only when a
      // provider exists.
      return typeof(HomeView) == pageType
        || typeof(Views.Games.GameListView) == pageType
        || typeof(Views.MallShops.MallShopListView) == pageType
        || typeof(Views.Donations.CharityListView) == pageType
        || Branding.App.Instance.AuthenticationProvider != null;
    }
    #endregion
  }
}
