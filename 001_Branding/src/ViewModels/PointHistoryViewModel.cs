/*
 * Shows the user's loyalty balance and transaction history for a refreshable list. OnLoad creates
 * the services and must run before RefreshCommand, since RefreshCore calls loyaltyService. OnLoad
 * and RefreshCommand both go through RefreshCore. It refreshes the person and fetches transactions
 * through NetworkManager, then formats the balance as points or money according to the loyalty
 * program's unit type. It then rebuilds Transactions and clears IsRefreshing. In design mode the
 * constructor adds one sample transaction instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;
using Dordatro.Mobile.Loyalty;
using Dordatro.Mobile.CustomerMaster;
using System.Collections.ObjectModel;
using Branding.Resources;

namespace Branding.ViewModels
{
  public class PointHistoryViewModel : GalaSoft.MvvmLight.ViewModelBase, ILoadableViewModel
  {
    #region Properties

    private EndUserLoyaltyService loyaltyService;
    private EndUserCustomerMasterService customerMasterService;

    private bool isRefreshing;

    private string countPoints;

    public string CountPoints
    {
      get { return this.countPoints; }
      private set { this.Set(ref this.countPoints, value); }
    }

    /// <summary>
    /// Has no notifying setter, so RefreshCore raises its change event by hand after assigning it.
    /// </summary>
    public string UnitText { get; private set; }

    public ObservableCollection<Models.TransactionWrapper> Transactions { get; private set; }

    public RelayCommand MenuCommand { get; private set; }
    public RelayCommand RefreshCommand { get; private set;}

    /// <summary>
    /// Publicly settable; RefreshCore sets it back to false once it finishes.
    /// </summary>
    public bool IsRefreshing
    {
      get { return this.isRefreshing; }
      set { this.Set(ref this.isRefreshing, value); }
    }
    #endregion
    #region Contructor

    public PointHistoryViewModel()
    {
      MenuCommand = new RelayCommand(ShowMenu);
      Transactions = new ObservableCollection<Models.TransactionWrapper>();

      RefreshCommand = new RelayCommand(Refresh);

      // Sample row so a designer has data to render; it is not added at runtime.
      if (GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
      {
        this.Transactions.Add(new Models.TransactionWrapper(){
          Count = 123,
          Date = DateTime.UtcNow,
          Label = "Test 1",
          TransactionType = LoyaltyTransactionType.BonusPurchase,
          Legend = "123"
        });
      }
    }
    public async Task OnLoad()
    {
      // The loading dialog stays up until the first RefreshCore completes.
      Acr.UserDialogs.UserDialogs.Instance.ShowLoading(AppResources.Loading);
      this.customerMasterService = new EndUserCustomerMasterService(Dordatro.Mobile.Configuration.Instance.CustomerMasterUrl, Branding.App.Instance.AuthenticationProvider, Branding.App.Instance.PerformanceCollector);
      this.loyaltyService = new EndUserLoyaltyService(Dordatro.Mobile.Configuration.Instance.LoyaltyUrl, Branding.App.Instance.AuthenticationProvider, Branding.App.Instance.PerformanceCollector);
      await this.RefreshCore();
      Acr.UserDialogs.UserDialogs.Instance.HideLoading();
    }

    /// <summary>
    /// RelayCommand takes a void Action, so the refresh is wrapped in async void.
    /// </summary>
    private async void Refresh()
    {
      await this.RefreshCore();
    }

    #endregion
    #region Private methods

    private void ShowMenu()
    {
      GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Messages.ShowMenuMessage());
    }
    private async Task RefreshCore()
    {
      // Both results are checked for null below, which is how a call that did not run is handled.
      Person person = await NetworkManager.ExecuteNetworkOperationIfPossible(() => Branding.App.Instance.PersonManager.RefreshPerson());
      IEnumerable<Dordatro.Mobile.Loyalty.Transaction> transactions
        = await NetworkManager.ExecuteNetworkOperationIfPossible(async() =>
            {
              return await this.loyaltyService.GetTransactions();
            });

      if (person != null
          && person.Loyalty != null)
       {
         // F0 drops decimals (120 gives "120"), while C2 uses the current culture's currency with
         // two decimals (12.5 gives "$12.50" under en-US).
         if (Branding.App.Instance.PersonManager.LoyaltyProgram.UnitType == LoyaltyUnitType.Points)
         {
           this.CountPoints = person.Loyalty.Points.ToString("F0");
           this.UnitText = AppResources.PointAvailable;
         }
         else
         {
           this.CountPoints = person.Loyalty.Money.ToString("C2");
           this.UnitText = AppResources.MoneyAvailable;
         }

         this.RaisePropertyChanged("UnitText");
       }

      // The list is cleared and refilled on every refresh, so entries are never merged or
      // duplicated across refreshes. Offline no list came back, and the previous one stays.
      if (transactions != null)
      {
        this.Transactions.Clear();
        foreach (Dordatro.Mobile.Loyalty.Transaction transaction in transactions)
        {
          this.Transactions.Add(new Models.TransactionWrapper()
         {
            Count = transaction.Count,
            Date = transaction.Date.ToLocalTime(),
            Label = transaction.Label,
            TransactionType = transaction.TransactionType,
            Legend = transaction.TransactionType == LoyaltyTransactionType.Free ? Resources.AppResources.Free : transaction.Count.ToString(),
          });
        }
      }


      this.IsRefreshing = false;

    }
    /// <summary>
    /// Returns the service's task directly, so loyaltyService must already be set by OnLoad.
    /// </summary>
    private Task<IEnumerable<Dordatro.Mobile.Loyalty.Transaction>> RefreshTransactionList()
    {

      return this.loyaltyService.GetTransactions();
    }
    #endregion
  }
}
