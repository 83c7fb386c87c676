/*
 * The code-behind gives each home-page list an item template built in code. For offers, it picks a
 * coupon tile or a locked tile by the member's points. Each time the page appears, it awaits the
 * bound view model's load. On the first appearance only, it then hooks the scroll view so the
 * header fades and a fixed points frame appears as content scrolls. The fade spans 0 to 100 on
 * iOS, where pull-down overscroll is also handled, and 0 to 120 on Android.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views
{
    public partial class HomeView : ContentPage
    {
        public HomeView()
        {
            InitializeComponent();

            ShortcutsPresenter.ItemTemplate = Template(CreateShortcutPairTemplate);
            VouchersPresenter.ItemTemplate = Template(CreateItemTemplate);
            // One locked template is fetched here; every locked tile is a fresh view created from
            // it and wrapped by Template.
            var lockedOffer = App.Instance.CreateLockedItemTemplate();
            OffersPresenter.ItemTemplate = new OfferTemplateSelector(App.BuildCouponDataTemplate(), Template(() => (View)lockedOffer.CreateContent()));
            AdvantagesPresenter.ItemTemplate = Template(CreateItemTemplate);
            GamesPresenter.ItemTemplate = Template(LoadTileTemplate);
            NewsPresenter.ItemTemplate = Template(LoadListItemTemplate);
        }

        /// <summary>A template of code-built views, each in its own name scope as XAML templates are.</summary>
        private static DataTemplate Template(Func<View> build) => new DataTemplate(() =>
        {
            var view = build();
            // Each built view gets a fresh scope so named elements inside one tile do not collide
            // with those of another.
            Xamarin.Forms.Internals.NameScope.SetNameScope(view, new Xamarin.Forms.Internals.NameScope());
            return view;
        });

        /// <summary>An offer the member can afford gets the coupon tile, any other the locked one.</summary>
        private class OfferTemplateSelector : DataTemplateSelector
        {
            private readonly DataTemplate available;
            private readonly DataTemplate locked;

            public OfferTemplateSelector(DataTemplate available, DataTemplate locked)
            {
                this.available = available;
                this.locked = locked;
            }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                // A null person, loyalty record or manager counts as 0 points, so only offers with
                // a minimum of 0 or less stay available.
                var points = App.Instance.PersonManager?.Person?.Loyalty?.Points ?? 0;
                // The minimum is inclusive: 500 points against a minimum of 500 picks the coupon
                // tile. An item that is not an Offer makes the cast throw.
                return ((Dordatro.Mobile.Loyalty.Offer)item).Converter.MinimumPoint <= points ? available : locked;
            }
        }

        private bool isScrollTracked;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The scroll handler is attached only after this load completes. A BindingContext
            // without ILoadableViewModel makes the cast throw.
            await ((ViewModels.ILoadableViewModel)BindingContext).OnLoad();

            // Attached on the first appearance only, so returning to the page adds no handler.
            if (isScrollTracked)
                return;
            isScrollTracked = true;
            HomeScrollView.Scrolled += (sender, e) =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Scroll values between -20 and 0 match no branch here, so they leave the
                    // header as it was.
                    if (e.ScrollY <= -20)
                    {
                        // With overscroll, ScrollY -50 gives the points frame a top margin of 216
                        // and the header a top margin of -50.
                        PointsFrame.Margin = new Thickness(20, 166 - e.ScrollY, 20, 0);
                        HomeHeader.Margin = new Thickness(0, e.ScrollY, 0, 0);
                        HomeHeaderBg.Opacity = 1;
                        HomeHeaderLogo.Opacity = 1;
                    }
                    else if (e.ScrollY > 0 && e.ScrollY <= 100)
                    {
                        HomeHeader.Margin = new Thickness(0, -20, 0, 0);
                        // ScrollY is a double, so 50 gives opacity 0.5 rather than an integer
                        // result.
                        var opacity = 1 - e.ScrollY / 100;
                        HomeHeaderBg.Opacity = opacity;
                        HomeHeaderLogo.Opacity = opacity;

                        PointsFrameFixed.IsVisible = false;
                    }
                    else if (e.ScrollY > 100)
                    {
                        // Past the fade range, the fixed points frame is shown and the header is
                        // fully transparent.
                        PointsFrameFixed.IsVisible = true;
                        HomeHeaderBg.Opacity = 0;
                        HomeHeaderLogo.Opacity = 0;
                    }
                }
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (e.ScrollY <= 0)
                    {
                        HomeHeaderBg.Opacity = 1;
                        HomeHeaderLogo.Opacity = 1;
                    }
                    else if (e.ScrollY > 0 && e.ScrollY <= 120)
                    {
                        // On Android, ScrollY 30 gives 1 - 30/120 = 0.75.
                        var opacity = 1 - e.ScrollY / 120;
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
    }
}
