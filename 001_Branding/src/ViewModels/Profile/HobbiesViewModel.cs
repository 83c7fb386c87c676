/*
 * Builds a two-column grid of toggle buttons, one per hobby from the customer master service, and
 * pre-toggles the hobbies the current person already has. After each click it saves the whole
 * toggled set. HobbiesGrid must be assigned before OnLoad, and OnLoad creates the service that the
 * click handler later reuses. A successful save also copies the saved ids onto the person; a
 * failed save shows an error and leaves the person unchanged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Branding.Controls;
using GalaSoft.MvvmLight;
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Xamarin.Forms;

namespace Branding.ViewModels.Profile
{
    using Configuration = Dordatro.Mobile.Configuration;
    public class HobbiesViewModel : ViewModelBase, ILoadableViewModel
    {
        private EndUserCustomerMasterService customerMasterService;
        public HobbiesViewModel()
        {
        }

        internal Grid HobbiesGrid { get; set; }

        public async Task OnLoad()
        {
            customerMasterService = new EndUserCustomerMasterService(Configuration.Instance.CustomerMasterUrl,
                                                                     App.Instance.AuthenticationProvider,
                                                                     App.Instance.PerformanceCollector);
            var hobbies = await customerMasterService.GetHobbies();

            // May be null; the IsToggled check below treats null as no hobbies selected.
            var currentPersonHobbies = App.Instance.PersonManager.Person.Hobbies;

            var actualCell = 0;
            var actualRow = 0;

            foreach (var hobby in hobbies)
            {
                var gridElement = new ToggleButton
                {
                    Text = hobby.Label,
                    TextStyle = (Style)Application.Current.Resources["MenuLabel"],
                    TextColor = (Color)Application.Current.Resources["BadgeTextColor"],
                    BackgroundColor = Color.White,
                    NormalBackgroundColor = Color.White,
                    ToggledBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"],
                    BindingContext = hobby,
                    IsToggled = currentPersonHobbies != null && currentPersonHobbies.Contains(hobby.Id)
                };

                gridElement.Click += OnHobbyClicked;

                HobbiesGrid.Children.Add(gridElement, actualCell, actualRow);
                // A row definition is added with the first hobby of each row.
                if (actualCell == 0)
                    HobbiesGrid.RowDefinitions.Add(new RowDefinition { Height = 84 });

                actualCell++;

                // Wraps after every second button. For example, five hobbies land at (0,0), (1,0),
                // (0,1), (1,1) and (0,2), giving three rows of height 84.
                if (actualCell % 2 == 0)
                {
                    actualRow++;
                    actualCell = 0;
                }
            }
        }

        private async void OnHobbyClicked(object sender, EventArgs e)
        {
            // Every grid child must be a ToggleButton for this cast to succeed; the full toggled
            // set is sent, not just the clicked hobby.
            var selectedHobbies = HobbiesGrid.Children
                                      .Cast<ToggleButton>()
                                      .Where(element => element.IsToggled).Select(element => ((Hobby)element.BindingContext).Id).ToList();

            try
            {
                await customerMasterService.SetHobbies(selectedHobbies);
            }
            catch (Exception)
            {
                // The error shows for 2000 milliseconds, and the early return keeps the person's
                // hobbies as they were.
                UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
                return;
            }

            // A snapshot of what was saved, not a query over the toggles.
            App.Instance.PersonManager.Person.Hobbies = selectedHobbies;

        }
    }
}
