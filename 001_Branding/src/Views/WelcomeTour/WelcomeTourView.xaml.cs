/*
 * Shows the welcome tour as a carousel of steps and restyles a single end button as the user moves
 * through it. The binding context must be a WelcomeTourViewModel, because the page casts it to
 * load data when shown, unload when hidden, and read the steps and first-time flag.
 */
using Branding.Resources;
using Branding.ViewModels;
using Branding.ViewModels.WelcomeTour;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views.WelcomeTour
{
    public partial class WelcomeTourView : ContentPage
    {
        public WelcomeTourView()
        {
            InitializeComponent();
           
            // carouselView exists only after InitializeComponent, so the handler is attached after
            // it.
            carouselView.PositionSelected += OnPositionSelected;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ((ILoadableViewModel)BindingContext).OnLoad();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            await ((WelcomeTourViewModel)BindingContext).OnUnload();
        }

        void OnPositionSelected(object sender, System.EventArgs e)
        {
            var viewModel = ((WelcomeTourViewModel) BindingContext);
            // Null steps count as zero. With five steps, Position 4 gives 4 + 1 == 5, which is the
            // last item.
            var count = viewModel.WelcomeTourSteps == null ? 0 : viewModel.WelcomeTourSteps.Count;
            if (carouselView.Position + 1 == count)
            {
                // last carousel item               
                endButton.Text = viewModel.IsFirstTime ? AppResources.EndCreateAccount : AppResources.End;
                endButton.BackgroundColor = (Color)App.Instance.Resources["PrimaryColor"];
                endButton.TextColor = Color.Black;
            }
            else
            {
                endButton.Text = AppResources.SkipWelcomeTour;
                endButton.BackgroundColor = Color.Transparent;
                endButton.TextColor = (Color)Application.Current.Resources["AccentColor"];
            }
            // Forces a new layout pass so the changed button text and colors are laid out again.
            ForceLayout();
        }
    }
}
