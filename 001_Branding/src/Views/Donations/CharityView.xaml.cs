/*
 * Page that, each time it appears, runs and awaits the load step of its binding context.
 */
using Branding.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views.Donations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CharityView : ContentPage
    {
        public CharityView()
        {
            InitializeComponent();
        }

	    protected override async void OnAppearing()
	    {
		    base.OnAppearing();
		    // BindingContext must implement ILoadableViewModel before the page appears, or this
		    // cast throws.
		    await  ((ILoadableViewModel)BindingContext).OnLoad();
        }
    }
}
