using Branding.ViewModels;
using Xamarin.Forms;

namespace Branding.Views
{
    /// <summary>A money-type programme's advantages: the member's bons and the programme's rules.</summary>
    public partial class AdvantagesView : ContentPage
    {
        public AdvantagesView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ((ILoadableViewModel)BindingContext).OnLoad();
        }
    }
}
