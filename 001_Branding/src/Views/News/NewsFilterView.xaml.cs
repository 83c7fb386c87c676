/*
 * Xamarin.Forms page that asks its binding context to load each time it appears, and passes tapped
 * list items to the news filter view model's hobby command.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsFilterView : ContentPage
    {
        public NewsFilterView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
			base.OnAppearing();

			// The binding context must implement ILoadableViewModel, or this cast throws.
			await ((ViewModels.ILoadableViewModel)BindingContext).OnLoad();
        }

		/// <summary>
		/// The tapped item becomes the command parameter.
		/// </summary>
		void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			((ViewModels.News.NewsFilterViewModel)BindingContext).ShowHobbyFilteredNewsCommand.Execute(e.Item);
		}
	}
}
