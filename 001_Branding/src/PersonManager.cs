/*
 * Holds the person and the loyalty program fetched from the customer master and loyalty services,
 * running each fetch through NetworkManager.ExecuteNetworkOperationIfPossible. RefreshPerson
 * reloads the person and loads the loyalty program only when none is held yet, while
 * RefreshLoyaltyProgram always asks for a new one. Results live in public properties that callers
 * can also set directly.
 */
using System;
using System.Threading.Tasks;
using Branding.Configuration;
using GalaSoft.MvvmLight.Ioc;
using Dordatro.Mobile.CustomerMaster;
using Dordatro.Mobile.Loyalty;

namespace Branding
{
    public class PersonManager
    {
        private readonly EndUserCustomerMasterService customerMasterService;
        private readonly EndUserLoyaltyService loyaltyService;

        public PersonManager(
            EndUserCustomerMasterService customerMasterService,
            EndUserLoyaltyService loyaltyService,
            bool isLoggedWithExternalProvider)
        {
            if (customerMasterService == null) throw new ArgumentNullException(nameof(customerMasterService));
            if (loyaltyService == null) throw new ArgumentNullException(nameof(loyaltyService));

            this.customerMasterService = customerMasterService;
            this.loyaltyService = loyaltyService;
            IsLoggedWithExternalProvider = isLoggedWithExternalProvider;
        }

        public LoyaltyProgram LoyaltyProgram {get; set;}

        public Person Person {get; set;}

        /// <summary>
        /// Set only by the constructor, so it stays fixed for the manager's lifetime.
        /// </summary>
        public bool IsLoggedWithExternalProvider { get; private set; }

        public async Task<Person> RefreshPerson()
        {
            await NetworkManager.ExecuteNetworkOperationIfPossible(() => this.RefreshPersonWithoutCheckingInternet());

            // Once a loyalty program is held, it is not fetched here again; RefreshLoyaltyProgram
            // updates it.
            if (this.LoyaltyProgram == null)
            {
                await this.RefreshLoyaltyProgram();
            }

            // Returns whatever Person holds after the attempt, which stays the earlier value if
            // the fetch did not set it.
            return Person;
        }

        public async Task RefreshLoyaltyProgram()
        {
            await NetworkManager.ExecuteNetworkOperationIfPossible(async () =>
            {
                // With ConfigureAwait(false), this assignment may run off the calling thread.
                LoyaltyProgram = await loyaltyService.GetLoyaltyProgram().ConfigureAwait(false);
            });
        }

        private async Task RefreshPersonWithoutCheckingInternet()
        {
            Person = await customerMasterService.GetPerson().ConfigureAwait(false);
        }
    }
}
