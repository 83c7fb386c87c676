/*
 * Game page that starts its bound view model's asynchronous load each time the page appears.
 */
using System;

using Xamarin.Forms;
using Branding.ViewModels;

namespace Branding.Views.Games
{
    public partial class GameView : ContentPage
    {
        public GameView()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must already be set to an ILoadableViewModel, or this cast fails.
            await ((ILoadableViewModel)BindingContext).OnLoad();
        }
    }
}
