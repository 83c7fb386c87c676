/*
 * Builds a DataTemplate for coupon items. Its factory creates a new two-row grid for each item.
 * The top row stacks several views in one inner grid, with a corner badge over it, and the bottom
 * row shows the item's text. Bindings resolve against each item's BindingContext (ImageUri,
 * Converter.MinimumPoint, Label). Styles and the accent color are read from application resources
 * each time an item is built, so those keys must exist by then.
 */
using Branding.Controls;
using GalaSoft.MvvmLight;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Branding
{
    public partial class App : Application
    {
        internal static DataTemplate BuildCouponDataTemplate()
        {
            // The lambda runs once per item created from the template, so each item gets its own
            // views, name scope and bindings.
            return new DataTemplate(() =>
            {
                var grid = new Grid { RowSpacing = 0 };
                // Both rows are Auto, so their heights follow content; with RowSpacing 0, only the
                // text's top margin of 6 separates it from the image.
                var titleRow = new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) };
                grid.RowDefinitions.Add(titleRow);
                var labelRow = new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) };
                grid.RowDefinitions.Add(labelRow);

                var grid1 = new Grid { RowSpacing = 0 };
                // Each item registers "itemImage" in its own scope on the outer grid, so the same
                // name is never registered twice in one scope.
                var nameScope = new NameScope();
                NameScope.SetNameScope(grid, nameScope);
                ((INameScope)nameScope).RegisterName("itemImage", grid1);
                // Children with no row or column set share cell 0,0 and draw in the order added,
                // so this shape lies beneath the image and the later shape, icon and caption draw
                // on top.
                var defaultShape = new ShapeView { ShapeType = ShapeType.Box, CornerRadius = 10, StartColor = "238,238,238,100", EndColor = "216,216,216,100" };
                grid1.Children.Add(defaultShape);
                var image = new RoundedImage
                {
                    BorderRadius = 10,
                    Aspect = Aspect.AspectFill
                };
                image.SetBinding(Image.SourceProperty, new Binding("ImageUri"));
                grid1.Children.Add(image);
                var filter = new ShapeView { ShapeType = ShapeType.Box, CornerRadius = 10, StartColor = "0,0,0,40", EndColor = "0,0,0,80" };
                grid1.Children.Add(filter);
                var downloadImage = new FFImageLoading.Forms.CachedImage
                {
                    Source = "ic_get_app_black.png",
                    HeightRequest = 32,
                    WidthRequest = 32,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Transformations = { new FFImageLoading.Transformations.TintTransformation { HexColor = "#FFFFFF", EnableSolidColor = true } }
                };
                grid1.Children.Add(downloadImage);

                var l = new Label { Text = "Obtenir ce coupon", TextColor = Color.White, Margin = new Thickness(0, 0, 0, 10), HorizontalTextAlignment = TextAlignment.Center, Style = (Style)App.Current.Resources["SmallBoldLabel"] };
                l.VerticalOptions = LayoutOptions.End;
                l.HorizontalOptions = LayoutOptions.FillAndExpand;
                grid1.Children.Add(l);

                // No row is set on grid1, so it falls in row 0.
                grid.Children.Add(grid1);

                var labelBadge = new CornerBadge
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End
                };
                // Added after grid1 in the same row, the badge draws above it at the top-right.
                Grid.SetRow(labelBadge, 0);
                labelBadge.TextStyle = (Style)App.Current.Resources["SmallBoldLabel"];
                labelBadge.Color = (Color)App.Current.Resources["AccentColor"];
                labelBadge.SetBinding(CornerBadge.TextProperty, new Binding("Converter.MinimumPoint"));
                grid.Children.Add(labelBadge);

                var l1 = new MultiLineLabel
                {
                    Style = ((Style)App.Current.Resources["NormalLabel"]),
                    Margin = new Thickness(0, 6, 0, 0),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Lines = 2,
                };
                // Lines = 2 with tail truncation caps the item text at two lines.
                Grid.SetRow(l1, 1);
                l1.SetBinding(Label.TextProperty, new Binding("Label"));
                grid.Children.Add(l1);

                return grid;
            });
        }
    }
}
