/*
 * Page code-behind that asks its bound view model to load whenever the page appears, and passes
 * each tapped list item to that view model's hobby filter command.
 */
using Branding.ViewModels;
using Branding.ViewModels.MallShops;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views.MallShops
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MallShopFilterView : ContentPage
    {
        #region Constructors

        public MallShopFilterView()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must already be set to an ILoadableViewModel before the page appears.
            await ((ILoadableViewModel) BindingContext).OnLoad();
        }

        /// <summary>
        /// The tapped item itself becomes the command parameter.
        /// </summary>
        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((MallShopFilterViewModel) BindingContext).ShowHobbyFilteredMallShopsCommand.Execute(e.Item);
        }

        #endregion
    }
}
