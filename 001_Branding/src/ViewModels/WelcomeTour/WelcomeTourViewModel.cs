/*
 * Runs the welcome tour carousel. OnLoad fetches the steps from the loyalty service and wraps each
 * one with only the first selected. It then publishes the collection in one assignment. Tapping a
 * step moves Position to that step's index. Skipping either runs the close action given to the
 * constructor or pops the current view. OnUnload writes "true" under "welcometour" through the
 * platform IFileManager.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;


using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile.Loyalty;

using Branding.Models;


namespace Branding.ViewModels.WelcomeTour
{
    public class WelcomeTourViewModel : ViewModelBase, ILoadableViewModel
    {
        #region Fields

        /// <summary>
        /// Null when the parameterless constructor is used, in which case SkipWelcomeTour pops the
        /// view.
        /// </summary>
        private readonly Action closeWelcomeTourAction;

        #endregion


        #region Bindable Properties

        private int position;
        /// <summary>
        /// Index of the visible step in WelcomeTourSteps. MvvmLight's Set raises PropertyChanged
        /// only when the value actually changes.
        /// </summary>
        public int Position
        {
            get { return position; }
            set { Set(ref position, value); }
        }

        private string applicationName;
        public string ApplicationName
        {
            get { return applicationName; }
            set { Set(ref applicationName, value, "Application"); }
        }

        #endregion


        #region Commands

        public bool IsFirstTime { get; set; } = false;

        /// <summary>
        /// Stays null until a load returns at least one step.
        /// </summary>
        public ObservableCollection<WelcomeTourStepWrapper> WelcomeTourSteps { get; private set; }

        public RelayCommand SkipWelcomeTourCommand { get; private set; }

        public RelayCommand<WelcomeTourStepWrapper> NavigationItemTappedCommand { get; private set; }

        #endregion


        #region Default Constructor

        public WelcomeTourViewModel()
        {
            SkipWelcomeTourCommand = new RelayCommand(SkipWelcomeTour);
            NavigationItemTappedCommand = new RelayCommand<WelcomeTourStepWrapper>(NavigationItemTapped);
            ApplicationName = App.Instance.ApplicationName;
        }

        /// <summary>
        /// Chains to this() so the commands and ApplicationName are set before the close action is
        /// stored.
        /// </summary>
        public WelcomeTourViewModel(Action closeWelcomeTourAction) : this()
        {
            this.closeWelcomeTourAction = closeWelcomeTourAction;
        }

        #endregion


        #region Methods

        public async Task OnLoad()
        {
            // The whole load runs inside the delegate handed to
            // NetworkManager.ExecuteNetworkOperationIfPossible.
            await NetworkManager.ExecuteNetworkOperationIfPossible(async () =>
            {
                try
                {
                    var steps = await App.Instance.SDKLoyaltyService.GetWelcomeTourSteps();
                    // Filled off to the side and then assigned whole, so bindings see one change
                    // notification instead of one per added item.
                    var welcomeTourSteps = new ObservableCollection<WelcomeTourStepWrapper>();
                    // An empty result leaves the previous WelcomeTourSteps in place, possibly
                    // null.
                    if (steps.Count() > 0)
                    {
                        foreach (var step in steps)
                        {
                            welcomeTourSteps.Add(
                                new WelcomeTourStepWrapper
                                {
                                    Item = step,
                                    IsSelected = false
                                }
                            );
                        }
                        // With three steps, the selection flags end up true, false, false.
                        welcomeTourSteps.First().IsSelected = true;
                        this.WelcomeTourSteps = welcomeTourSteps;
                        RaisePropertyChanged("WelcomeTourSteps");
                    }
                }
                catch
                {
                }
            }
            );
        }


        public async Task OnUnload()
        {
            // Stores the flag each time the tour is unloaded, whether it was finished or skipped.
            await Xamarin.Forms.DependencyService.Get<IFileManager>().WriteString("welcometour", "true");
        }

        private async void SkipWelcomeTour()
        {
            if (closeWelcomeTourAction != null)
                closeWelcomeTourAction();
            else
                await App.Instance.PopViewAsync();
        }

        private void NavigationItemTapped(WelcomeTourStepWrapper wrapper)
        {
            // Tapping the third step sets Position to 2. A wrapper not in the collection gives -1.
            Position = WelcomeTourSteps.IndexOf(wrapper);
        }

        #endregion

    }
}
