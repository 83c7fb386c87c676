/*
 * Code-behind for a news list page that reloads its view model each time the page appears and
 * passes tapped list items to the view model's detail command; the binding context must be a
 * NewsListViewModel that also implements ILoadableViewModel.
 */
using Branding.Converters;
using Branding.MarkupExtensions;
using Branding.ViewModels.News;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace Branding.Views.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsListView : ContentPage
    {
        public NewsListView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including returns from a detail page, so the data loads
            // again each time.
            await ((ViewModels.ILoadableViewModel)this.BindingContext).OnLoad();
        }

        /// <summary>
        /// The tapped item itself is passed as the command parameter.
        /// </summary>
        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            ((NewsListViewModel)BindingContext).ShowNewsDetailCommand.Execute(e.Item);
        }
    }
}
