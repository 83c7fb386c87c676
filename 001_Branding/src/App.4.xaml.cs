/*
 * Builds two Xamarin.Forms item templates in code for the App class: a card cell for usage entries
 * whose data sits under an Item object (ImageUri, Label, EndDate), and a plain image tile bound
 * straight to ImageUri and Label. Each template's lambda builds a fresh view tree every time a
 * view is made from it. The card lambda reads the "LargeMediumLabel" and "SubTitleLabel" styles
 * from the application's Resources at that moment, so those keys must already be there. The
 * lifecycle overrides do nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Branding.Controls;
using Branding.MarkupExtensions;

namespace Branding
{
	public partial class App : Application
	{
        DataTemplate CreateUsageCardTemplate()
        {
            // The result is wrapped in a ViewCell, whereas the image tile template below returns a
            // bare Grid.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var frame = new CustomFrame
                {
                    Margin = new Thickness(20, 12, 20, 12),
                    BackgroundColor = Color.White,
                    CornerRadius = 10f
                };

                var grid = new Grid { RowSpacing = 0 };
                // The -20 offsets push the grid 20 units outward on the left, top and right. iOS
                // keeps a 24-unit bottom gap where the other named platforms use -20. Any other
                // platform string leaves a zero margin.
                if (Device.RuntimePlatform == "iOS")
                    grid.Margin = new Thickness(-20, -20, -20, 24);
                else if (Device.RuntimePlatform == "Android" || Device.RuntimePlatform == "WinPhone" || Device.RuntimePlatform == "Windows")
                    grid.Margin = new Thickness(-20, -20, -20, -20);
                // Row 0 is fixed at 200 and holds both the image and the white strip. Rows 1 and 2
                // size to their content.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var image = new RoundedImage();
                image.SetBinding(Image.SourceProperty, new Binding("Item.ImageUri"));
                image.Aspect = Aspect.AspectFill;
                image.HeightRequest = 214;
                image.SetValue(RoundedImage.BorderRadiusProperty, 10f);
                grid.Children.Add(image);

                // This box sits at the bottom of row 0 and is 20 high, so it paints over the
                // lowest 20 units of the image in white.
                var shape = new ShapeView();
                shape.SetValue(ShapeView.ShapeTypeProperty, ShapeType.Box);
                shape.VerticalOptions = LayoutOptions.End;
                shape.HeightRequest = 20;
                shape.SetValue(BoxView.ColorProperty, Color.White);
                grid.Children.Add(shape);

                var titleLabel = new Label();
                Grid.SetRow(titleLabel, 1);
                titleLabel.SetBinding(Label.TextProperty, new Binding("Item.Label"));
                // The -6 top margin pulls the title slightly upward, toward the white strip.
                titleLabel.Margin = new Thickness(18, -6, 18, 12);
                titleLabel.Style = (Style)Resources["LargeMediumLabel"];
                titleLabel.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(titleLabel);

                var dateLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(18, 0, 18, 24),
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 24
                };
                Grid.SetRow(dateLayout, 2);

                var usageLabel = new Label();
                Grid.SetRow(usageLabel, 1);
                // The extension is called directly with a null service provider. Because the
                // result is cast with "as", a non-string value leaves Text null.
                usageLabel.Text = ((IMarkupExtension)new TranslateExtension { Key = "UsageDate" }).ProvideValue(null) as string;
                usageLabel.Style = (Style)Resources["SubTitleLabel"];
                usageLabel.VerticalOptions = LayoutOptions.Center;
                dateLayout.Children.Add(usageLabel);

                var badge = new Badge();
                Grid.SetRow(badge, 1);
                // "{0:d}" is the short date pattern of the current culture,
                // e.g. 3/14/2024 for en-US.
                badge.SetBinding(Badge.TextProperty, new Binding("Item.EndDate", stringFormat: "{0:d}"));
                badge.SetValue(Badge.ColorProperty, Color.Red);
                badge.HorizontalOptions = LayoutOptions.Start;
                badge.VerticalOptions = LayoutOptions.End;
                dateLayout.Children.Add(badge);

                grid.Children.Add(dateLayout);

                frame.Content = grid;
                cell.View = frame;
                return cell;
            });
        }

        DataTemplate CreateImageItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { RowSpacing = 0 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // The placeholder and image share this one-cell grid, so the image is drawn over
                // the placeholder.
                var itemImage = new Grid { RowSpacing = 0 };

                var placeholder = new ShapeView();
                placeholder.SetValue(ShapeView.ShapeTypeProperty, ShapeType.Box);
                placeholder.SetValue(ShapeView.CornerRadiusProperty, 10f);
                // The gradient colours are passed as strings and handed to ShapeView as they are.
                placeholder.SetValue(ShapeView.StartColorProperty, "238,238,238,100");
                placeholder.SetValue(ShapeView.EndColorProperty, "216,216,216,100");
                itemImage.Children.Add(placeholder);

                // This is added after the placeholder so it draws on top. It uses the same 10f
                // radius, so the corners line up.
                var image = new RoundedImage();
                // Paths here are relative to the item itself, not to an Item property as in the
                // card template.
                image.SetBinding(Image.SourceProperty, new Binding("ImageUri"));
                image.Aspect = Aspect.AspectFill;
                image.SetValue(RoundedImage.BorderRadiusProperty, 10f);
                itemImage.Children.Add(image);

                grid.Children.Add(itemImage);

                var label = new Label();
                Grid.SetRow(label, 1);
                label.SetBinding(Label.TextProperty, new Binding("Label"));
                // The 6-unit top margin separates the caption from the image above it.
                label.Margin = new Thickness(0, 6, 0, 0);
                grid.Children.Add(label);

                return grid;
            });
        }

        /// <summary>
        /// Start, sleep and resume are left empty, so no state is saved or restored on these
        /// transitions.
        /// </summary>
        protected override void OnStart ()
		{
		}

		protected override void OnSleep ()
		{
		}

		protected override void OnResume ()
		{
		}
	}
}
