/*
 * Builds the list-cell layout for an item card in code, as a ViewCell around a rounded frame
 * holding a four-row grid. The image, title, description and a validity footer are each bound to a
 * property under the "Item" path of the cell's binding context. Styles, colors and converters come
 * from the App's resource dictionary, so those keys must already be present in Resources when the
 * template is built. Fixed captions come from the Translate helper at the end.
 */
using System.Collections.Generic;
using Branding.Controls;
using Branding.MarkupExtensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding
{
	public partial class App : Application
	{
        /// <summary>
        /// Each call returns a new ViewCell with its own controls and bindings, so cells built from
        /// it share no view instances.
        /// </summary>
        private object LoadDataTemplate()
        {
            var image = new RoundedImage
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 214,
                BorderRadius = 10f
            };
            // Binding paths are relative to whatever BindingContext the cell receives, so
            // "Item.ImageUri" needs an object with an Item property.
            image.SetBinding(Image.SourceProperty, "Item.ImageUri");

            // The negative top margin of 6 pulls the title upward, toward the white strip drawn at
            // the bottom of the image row.
            var titleLabel = new Label
            {
                Margin = new Thickness(18, -6, 18, 12),
                Style = (Style)Resources["LargeMediumLabel"],
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, "Item.Label");

            // With Lines set to 4 and tail truncation, a long description is cut to four lines and
            // ends in an ellipsis.
            var descriptionLabel = new MultiLineLabel
            {
                Style = (Style)Resources["NormalLabel"],
                Margin = new Thickness(18, 0, 18, 24),
                LineBreakMode = LineBreakMode.TailTruncation,
                Lines = 4f,
            };
            Grid.SetRow(descriptionLabel, 2);
            descriptionLabel.SetBinding(Label.TextProperty, "Item.Description");

            var usageDateLabel = new Label
            {
                Text = Translate("UsageDate"),
                Style = (Style)Resources["SubTitleLabel"],
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(usageDateLabel, 1);

            var endDateBadge = new Badge
            {
                Color = (Color)Resources["PrimaryColor"],
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 24
            };
            Grid.SetRow(endDateBadge, 1);
            // The "{0:d}" format renders the end date as a short date in the current culture.
            endDateBadge.SetBinding(Badge.TextProperty, new Binding("Item.EndDate", stringFormat: "{0:d}"));

            var validityLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(18, 0, 18, 24),
                Children =
                {
                    usageDateLabel,
                    endDateBadge
                }
            };
            Grid.SetRow(validityLayout, 3);
            // This footer and noValidityLabel share row 3. Both bind visibility to Item.EndDate
            // through the same converter, and only noValidityLabel passes "inverse", so which one
            // shows depends on that converter's result for the end date.
            validityLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Item.EndDate", converter: (IValueConverter)Resources["NullToBooleanConverter"]));

            var noValidityLabel = new Label
            {
                Text = Translate("NoValidityDate"),
                Style = (Style)Resources["SubTitleLabel"],
                Margin = new Thickness(18, 0, 18, 24),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(noValidityLabel, 3);
            noValidityLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Item.EndDate", converter: (IValueConverter)Resources["NullToBooleanConverter"], converterParameter: "inverse"));

            // Row 0 is fixed at 200 and the other rows size to content. The ShapeView has no row
            // set, so it sits in row 0, end-aligned, as a white 20-unit strip over the image's
            // lower edge.
            return new ViewCell
            {
                View = new CustomFrame
                {
                    Margin = new Thickness(20, 12, 20, 12),
                    BackgroundColor = Color.White,
                    CornerRadius = 10f,
                    Content = new Grid
                    {
                        RowSpacing = 0,
                        Margin = new OnPlatform<Thickness>
                        {
                            Platforms =
                            {
                                new On
                                {
                                    // Each Value string is parsed into a Thickness. Left, top and
                                    // right are -20 on every listed platform, so the grid extends
                                    // 20 units past the frame on those sides. Only the bottom
                                    // differs: 24 on iOS, -20 elsewhere.
                                    Platform = new List<string> { "iOS" },
                                    Value = "-20,-20,-20,24"
                                },
                                new On
                                {
                                    Platform = new List<string> { "Android", "WinPhone", "Windows" },
                                    Value = "-20,-20,-20,-20"
                                }
                            }
                        },
                        RowDefinitions =
                        {
                            new RowDefinition { Height = 200 },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                        },
                        Children =
                        {
                            image,
                            new ShapeView
                            {
                                ShapeType = ShapeType.Box,
                                VerticalOptions = LayoutOptions.End,
                                HeightRequest = 20,
                                Color = Color.White
                            },

                            titleLabel,

                            descriptionLabel,
                            validityLayout,
							noValidityLabel
                        }
                    }
                }
            };
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with a null service provider, and its result is cast to
            // string.
            return (string)((IMarkupExtension)new TranslateExtension { Key = key }).ProvideValue(null);
        }
	}
}
