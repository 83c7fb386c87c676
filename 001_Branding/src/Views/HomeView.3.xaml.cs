/*
 * Builds two data-bound item views in code: a tile with the image above a caption, and a list row
 * with the image beside two text lines. Each stacks a rounded image bound to "ImageUri" over a
 * same-sized rounded box, so the box shows wherever the image has no content. Both take named
 * label styles from FindStyle, which checks the page's resources before the application's.
 */
using Branding.Controls;
using Xamarin.Forms;

namespace Branding.Views
{
    public partial class HomeView : ContentPage
    {
        private View LoadTileTemplate()
        {
            // Row 0 holds the image stack and row 1 the caption; both rows size to their content.
            var tile = new Grid { RowSpacing = 0.0 };
            tile.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            tile.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // This grid has no row or column definitions, so the box and the image share one cell
            // and overlap exactly.
            var itemImage = new Grid { RowSpacing = 0.0 };

            // The box is added before the image because later children of a grid cell draw on top
            // of earlier ones.
            var placeholder = new ShapeView();
            placeholder.SetValue(ShapeView.ShapeTypeProperty, ShapeType.Box);
            placeholder.SetValue(ShapeView.CornerRadiusProperty, 10f);
            placeholder.SetValue(ShapeView.StartColorProperty, "238,238,238,100");
            placeholder.SetValue(ShapeView.EndColorProperty, "216,216,216,100");
            itemImage.Children.Add(placeholder);

            var image = new RoundedImage();
            image.SetBinding(Image.SourceProperty, "ImageUri");
            image.Aspect = Aspect.AspectFill;
            image.SetValue(RoundedImage.BorderRadiusProperty, 10f);
            itemImage.Children.Add(image);

            tile.Children.Add(itemImage);

            var caption = new MultiLineLabel();
            Grid.SetRow(caption, 1);
            caption.SetBinding(Label.TextProperty, "Label");
            caption.Style = FindStyle("NormalLabel");
            caption.Margin = new Thickness(0.0, 6.0, 0.0, 0.0);
            caption.LineBreakMode = LineBreakMode.TailTruncation;
            // The two-line setting and tail truncation together keep long captions to a fixed
            // height, so tiles line up.
            caption.SetValue(MultiLineLabel.LinesProperty, 2f);
            tile.Children.Add(caption);

            return tile;
        }

        private View LoadListItemTemplate()
        {
            var row = new Grid { RowSpacing = 0.0 };
            row.RowDefinitions.Add(new RowDefinition { Height = new GridLength(64) });
            // The auto column fits the 64-unit image plus its 10-unit right margin, so it is 74
            // units wide; the star column takes the rest.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var placeholder = new ShapeView();
            placeholder.SetValue(ShapeView.ShapeTypeProperty, ShapeType.Box);
            // The box and the image get identical margins and sizes so the image covers the box
            // precisely.
            placeholder.Margin = new Thickness(0.0, 0.0, 10.0, 12.0);
            Grid.SetRowSpan(placeholder, 2);
            placeholder.SetValue(ShapeView.CornerRadiusProperty, 10f);
            placeholder.HeightRequest = 64.0;
            placeholder.WidthRequest = 64.0;
            placeholder.SetValue(ShapeView.StartColorProperty, "238,238,238,100");
            placeholder.SetValue(ShapeView.EndColorProperty, "216,216,216,100");
            row.Children.Add(placeholder);

            var image = new RoundedImage();
            image.Margin = new Thickness(0.0, 0.0, 10.0, 12.0);
            Grid.SetRowSpan(image, 2);
            image.SetBinding(Image.SourceProperty, "ImageUri");
            image.Aspect = Aspect.AspectFill;
            image.HeightRequest = 64.0;
            image.WidthRequest = 64.0;
            image.SetValue(RoundedImage.BorderRadiusProperty, 10f);
            row.Children.Add(image);

            var texts = new StackLayout();
            Grid.SetColumn(texts, 1);
            texts.Orientation = StackOrientation.Vertical;
            texts.HorizontalOptions = LayoutOptions.FillAndExpand;
            texts.HeightRequest = 64.0;
            texts.Spacing = 0.0;

            var title = new Label();
            title.SetBinding(Label.TextProperty, "Title");
            title.VerticalTextAlignment = TextAlignment.End;
            title.Style = FindStyle("MediumLabel");
            texts.Children.Add(title);

            var shopName = new Label();
            shopName.SetBinding(Label.TextProperty, "MallShopName");
            shopName.VerticalTextAlignment = TextAlignment.Start;
            // A locally set TextColor takes precedence over any color setter in the style applied
            // below, so the text stays gray.
            shopName.TextColor = new Color(0.6f, 0.6f, 0.6f, 1.0);
            shopName.Style = FindStyle("NormalLabel");
            texts.Children.Add(shopName);

            row.Children.Add(texts);

            return row;
        }

        /// <summary>
        /// A key missing from both dictionaries makes the application indexer throw, and a
        /// non-Style value fails the cast.
        /// </summary>
        private Style FindStyle(string key)
        {
            object style;
            if (Resources != null && Resources.TryGetValue(key, out style))
                return (Style)style;
            return (Style)Application.Current.Resources[key];
        }
    }
}
