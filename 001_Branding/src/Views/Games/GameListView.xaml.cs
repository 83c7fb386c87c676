/*
 * Each time the page appears, it awaits the bound view model's load, adds one game-results toolbar
 * button that runs that view model's command, then re-measures the page.
 */
using System;
using Branding.Controls;
using Xamarin.Forms;
using Branding.Resources;
using Branding.ViewModels;
using Branding.ViewModels.Games;
using Xamarin.Forms.Xaml;

namespace Branding.Views.Games
{
	public partial class GameListView : ContentPage
    {
		public GameListView()
        {	
			InitializeComponent();
		}

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Throws InvalidCastException if the binding context isn't an ILoadableViewModel.
            await ((ILoadableViewModel)this.BindingContext).OnLoad();

            // Keeps later appearances from adding a duplicate button.
            if (ToolbarItems.Count == 0)
                ToolbarItems.Add(new ToolbarItem(AppResources.GameResults,
                                                "trophy.png",
                                                () => ((GameListViewModel)this.BindingContext).ShowGameResultsCommand.Execute(null)));

            InvalidateMeasure();
        }
    }
}
