using Branding.ViewModels;
using Xamarin.Forms;

namespace Branding.Views
{
    /// <summary>Log in with a username and password, or with Facebook.</summary>
    public partial class ConnectionView : ContentPage
    {
        public ConnectionView()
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
