/*
 * Code-behind for the store locator page: it hands the page's map to the bound view model when
 * shown and sends each search-box edit to that view model's search command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

using Branding.ViewModels;


namespace Branding.Views
{
    public partial class StoreLocatorView :
        ContentPage
    {
        public StoreLocatorView()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs each time the page appears, not only the first, and needs BindingContext to
            // already be a StoreLocatorViewModel.
            await((StoreLocatorViewModel)BindingContext).OnLoad(map);
        }

        /// <summary>
        /// Sends the full new text, which may be empty after clearing.
        /// </summary>
        private void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((StoreLocatorViewModel)BindingContext).SearchCommand.Execute(e.NewTextValue);
        }
    }
}
