/*
 * Each time the page appears, it hands its hobbiesGrid element to the bound view model and then
 * awaits that view model's OnLoad.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HobbiesView : ContentPage
	{
		public HobbiesView()
		{
			InitializeComponent();
		}

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            
            ((ViewModels.Profile.HobbiesViewModel)BindingContext).HobbiesGrid = hobbiesGrid;
            await ((ViewModels.ILoadableViewModel)BindingContext).OnLoad();
        }
    }
}
