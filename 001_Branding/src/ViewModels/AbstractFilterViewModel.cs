using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Dordatro.Mobile.CustomerMaster;

namespace Branding.ViewModels
{
    /// <summary>
    /// Abstract filter view model. This class is there to share logic between view models that
    /// have filters. Concrete filters must derive from it.
    /// </summary>
    public abstract class AbstractFilterViewModel : ViewModelBase, ILoadableViewModel
    {
        // These constants declare special filtering items that don't come
        // from hobbies. NoFilter means not filtering and MyHobbies is a wildcard
        // meaning filtering by all the hobbies that the user has.
        public const string NoFilter = "NoFilter";
        public const string MyHobbies = "MyHobbies";

        /// <summary>
        /// Whether an item with these hobbies passes the filter. Null, empty or NoFilter passes
        /// every item; MyHobbies keeps an item when at least one of its hobbies is among the
        /// person's hobbies (with no saved hobbies, nothing matches); any other value is a single
        /// hobby id.
        /// </summary>
        public static bool IsInFilter(string hobbyIdFilter, IEnumerable<string> hobbies)
        {
            if (string.IsNullOrEmpty(hobbyIdFilter) || hobbyIdFilter == NoFilter)
                return true;
            if (hobbyIdFilter == MyHobbies)
                return App.Instance.PersonManager.Person.Hobbies != null && hobbies.Intersect(App.Instance.PersonManager.Person.Hobbies).Any();
            return hobbies.Contains(hobbyIdFilter);
        }

        /// <summary>
        /// Leaves Hobbies null, so OnLoad fetches them from the customer master service instead.
        /// </summary>
        protected AbstractFilterViewModel()
        {
        }

        protected AbstractFilterViewModel(IEnumerable<Hobby> hobbies)
        {
            // Null is rejected here because a null list would make OnLoad fetch hobbies from the
            // service rather than use the caller's list.
            if (hobbies == null)
            {
                throw new ArgumentNullException(nameof(hobbies));
            }

            Hobbies = hobbies;
        }

        /// <summary>
        /// Get or set the filter options representing the filters
        /// </summary>
        public ObservableCollection<FilterOption> FilterOptions { get; private set; }

        /// <summary>
        /// Get or set the available hobbies
        /// </summary>
        private IEnumerable<Hobby> Hobbies { get; set; }

        /// <summary>
        /// Method called after View Model creation. Loads the filter options.
        /// </summary>
        public async Task OnLoad()
        {
            await LoadFilterOptions();
        }

        /// <summary>
        /// Load Filter options into the model
        /// </summary>
        private async Task LoadFilterOptions()
        {
            // Hobbies are fetched only when none were given to the constructor.
            if (Hobbies == null)
            {
                var service = new EndUserCustomerMasterService(Dordatro.Mobile.Configuration.Instance.CustomerMasterUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);
                Hobbies = await service.GetHobbies();
            }

            // Order is fixed: NoFilter, then MyHobbies, then each hobby in source order. Hobby ids
            // share this id space with the two special values.
            var options = new List<FilterOption>();

            // Add native filter options
            options.Add(new FilterOption
            {
                Id = NoFilter,
                Label = Resources.AppResources.NoFilter
            });

            options.Add(new FilterOption
            {
                Id = MyHobbies,
                Label = Resources.AppResources.MyHobbies
            });

            // Add Hobbies as filter options
            foreach (var hobby in Hobbies)
            {
                options.Add(new FilterOption
                {
                    Id = hobby.Id,
                    Label = hobby.Label
                });
            }

            // The collection is replaced, not changed in place, so the property change must be
            // raised for bindings to see it. FilterOptions stays null until OnLoad completes.
            FilterOptions = new ObservableCollection<FilterOption>(options);
            RaisePropertyChanged(nameof(FilterOptions));
        }

        public class FilterOption
        {
            public string Id { get; set; }
            public string Label { get; set; }
        }
    }
}
