/*
 * Home page code-behind: each time the page appears it awaits the view model's load, and on the
 * first appearance it then attaches a scroll handler. That handler fades the header background and
 * logo as the page scrolls down, and swaps in a fixed points frame past a threshold. iOS and
 * Android use different offsets.
 */
using Branding.ViewModels;
using System;
using Xamarin.Forms;

namespace Branding.Views
{
	public partial class ROHomeView : ContentPage
	{
		public ROHomeView()
		{
			InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
		}

		private bool isScrollTracked;

		protected async override void OnAppearing()
		{
			base.OnAppearing();

			// BindingContext must implement ILoadableViewModel, or the as cast gives null and this
			// throws. The handler is attached only after this load completes.
			await (BindingContext as ILoadableViewModel).OnLoad();

            // Attached on the first appearance only, so returning to the page adds no handler.
            if (isScrollTracked)
                return;
            isScrollTracked = true;
            HomeScrollView.Scrolled += (sender, e) => {
                if (Device.RuntimePlatform == "iOS")
                {
                    if (e.ScrollY <= -20)
                    {
                        // At offsets of -20 or less, the header's top margin follows the offset
                        // and stays fully opaque.
                        HomeHeader.Margin = new Thickness(0, e.ScrollY, 0, 0);
                        HomeHeaderBg.Opacity = 1;
                        HomeHeaderLogo.Opacity = 1;
                    }
                    else if (e.ScrollY > -20 && e.ScrollY <= 100)
                    {
                        HomeHeader.Margin = new Thickness(0, -20, 0, 0);
                        double opacity;
                        // The fade runs from -20 to 100: at -20 opacity is 1, at 40 it is 1 -
                        // 60/120 = 0.5, and at 100 it is 0.
                        opacity = 1 - (e.ScrollY + 20) / 120;
                        HomeHeaderBg.Opacity = opacity;
                        HomeHeaderLogo.Opacity = opacity;
                        PointsFrameFixed.IsVisible = false;
                    }
                    else if (e.ScrollY > 100)
                    {
                        PointsFrameFixed.IsVisible = true;
                        HomeHeaderBg.Opacity = 0;
                        HomeHeaderLogo.Opacity = 0;
                    }
                }

                if (Device.RuntimePlatform == "Android")
                {
                    if (e.ScrollY <= 0)
                    {
                        HomeHeaderBg.Opacity = 1;
                        HomeHeaderLogo.Opacity = 1;
                    }
                    else if (e.ScrollY > 0 && e.ScrollY <= 120)
                    {
                        double opacity;
                        // Android starts at 0 with no margin change: at 60 opacity is 0.5.
                        opacity = 1 - e.ScrollY / 120;
                        HomeHeaderBg.Opacity = opacity;
                        HomeHeaderLogo.Opacity = opacity;
                        PointsFrameFixed.IsVisible = false;
                    }
                    else if (e.ScrollY > 120)
                    {
                        PointsFrameFixed.IsVisible = true;
                        HomeHeaderBg.Opacity = 0;
                        HomeHeaderLogo.Opacity = 0;
                    }
                }
            };
		}

        private void ShowMenu(object sender, EventArgs e)
        {
            (Application.Current.MainPage as MasterDetailPage).IsPresented = true;
        }
	}
}
