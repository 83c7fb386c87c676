/*
 * Builds the template for a reward the user cannot unlock yet. Each time an item is created, the
 * factory lambda builds a new two-row grid. The top row layers the bound image, a rounded shade, a
 * white lock icon and a caption in one cell, with a corner badge showing the required points
 * placed over them. The bottom row holds the bound title. Bindings resolve against each item's
 * binding context, and the styles and accent color come from App's Resources, so those keys must
 * exist when items are built.
 */
using Branding.Controls;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace Branding
{
    public partial class App : Application
    {
        /// <summary>
        /// Template of a reward that cannot be unlocked yet (not enough points)
        /// </summary>
        internal DataTemplate CreateLockedItemTemplate()
        {
            // The lambda runs once per created item, so no view instance is shared between items.
            return new DataTemplate(() =>
            {
                var root = new Grid
                {
                    RowSpacing = 0
                };
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // All children of this grid sit in its single cell, so they stack in the order
                // they are added: image, then shade, then lock, then caption on top.
                var itemImage = new Grid
                {
                    RowSpacing = 0
                };

                var image = new RoundedImage
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 110d
                };
                image.SetBinding(Image.SourceProperty, new Binding("ImageUri"));
                // The shade below uses the same radius of 10 so its corners line up with the
                // image.
                image.SetValue(RoundedImage.BorderRadiusProperty, 10f);
                itemImage.Children.Add(image);

                var shade = new ShapeView();
                shade.SetValue(ShapeView.ShapeTypeProperty, ShapeType.Box);
                shade.SetValue(ShapeView.CornerRadiusProperty, 10f);
                shade.SetValue(ShapeView.StartColorProperty, "0,0,0,40");
                shade.SetValue(ShapeView.EndColorProperty, "0,0,0,80");
                itemImage.Children.Add(shade);

                var lockImage = new CachedImage
                {
                    Source = "ic_lock_black.png",
                    HeightRequest = 32d,
                    WidthRequest = 32d,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                // Recolors the black icon in solid white.
                lockImage.Transformations.Add(new TintTransformation
                {
                    HexColor = "#FFFFFF",
                    EnableSolidColor = true
                });
                itemImage.Children.Add(lockImage);

                // With VerticalOptions End and a bottom margin of 10, the caption sits just above
                // the image's lower edge.
                var notEnoughPointsLabel = new Label
                {
                    Text = "Pas assez de points",
                    TextColor = Color.White,
                    Margin = new Thickness(0d, 0d, 0d, 10d),
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)Resources["SmallBoldLabel"],
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                itemImage.Children.Add(notEnoughPointsLabel);

                root.Children.Add(itemImage);

                var badge = new CornerBadge
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End
                };
                // The badge shares row 0 with itemImage and is added after it, so it draws on top,
                // anchored to the top-right corner.
                Grid.SetRow(badge, 0);
                badge.TextStyle = (Style)Resources["SmallBoldLabel"];
                badge.Color = (Color)Resources["AccentColor"];
                // This is a nested path that reads MinimumPoint from the item's Converter
                // property.
                badge.SetBinding(CornerBadge.TextProperty, new Binding("Converter.MinimumPoint"));
                root.Children.Add(badge);

                var titleLabel = new MultiLineLabel();
                Grid.SetRow(titleLabel, 1);
                titleLabel.SetBinding(Label.TextProperty, new Binding("Label"));
                titleLabel.Style = (Style)Resources["NormalLabel"];
                titleLabel.Margin = new Thickness(0d, 6d, 0d, 0d);
                titleLabel.LineBreakMode = LineBreakMode.TailTruncation;
                // Limits the title to two lines, and TailTruncation cuts longer text at the end.
                titleLabel.SetValue(MultiLineLabel.LinesProperty, 2f);
                root.Children.Add(titleLabel);

                return root;
            });
        }
    }
}
