/*
 * Builds a card-style list cell: a rounded image, a title and a description of at most four lines,
 * stacked in a three-row grid inside a white rounded frame. Its bindings resolve against the
 * cell's BindingContext, which needs an Item exposing ImageUri, Label and Description.
 */
using Xamarin.Forms;
using Branding.Controls;

namespace Branding
{
	public partial class App : Application
	{
		internal ViewCell CreateItemCardCell ()
		{
			var grid = new Grid {
				RowSpacing = 0,
				Margin = Device.RuntimePlatform == Device.iOS ? new Thickness (-20, -20, -20, 24) : new Thickness (-20, -20, -20, -20)
			};
			grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (200) });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

			// With no row set, the image sits in the 200-high first row, though it requests 214.
			var image = new RoundedImage {
				Aspect = Aspect.AspectFill,
				HeightRequest = 214
			};
			image.SetBinding (Image.SourceProperty, "Item.ImageUri");
			image.SetValue (RoundedImage.BorderRadiusProperty, 10f);
			grid.Children.Add (image);

			// Shares row 0 with the image, and a white 20-high strip covers the image's bottom
			// edge.
			var shape = new ShapeView {
				VerticalOptions = LayoutOptions.End,
				HeightRequest = 20
			};
			shape.SetValue (ShapeView.ShapeTypeProperty, ShapeType.Box);
			shape.SetValue (BoxView.ColorProperty, Color.White);
			grid.Children.Add (shape);

			var titleLabel = new Label {
				Margin = new Thickness (18, -6, 18, 12),
				Style = (Style)Resources ["LargeMediumLabel"],
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow (titleLabel, 1);
			titleLabel.SetBinding (Label.TextProperty, "Item.Label");
			grid.Children.Add (titleLabel);

			var descriptionLabel = new MultiLineLabel {
				Style = (Style)Resources ["NormalLabel"],
				Margin = new Thickness (18, 0, 18, 24),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			Grid.SetRow (descriptionLabel, 2);
			descriptionLabel.SetBinding (Label.TextProperty, "Item.Description");
			descriptionLabel.SetValue (MultiLineLabel.LinesProperty, 4f);
			grid.Children.Add (descriptionLabel);

			var frame = new CustomFrame {
				Margin = new Thickness (20, 12, 20, 12),
				BackgroundColor = Color.White,
				CornerRadius = 10f,
				Content = grid
			};

			var cell = new ViewCell {
				View = frame
			};
			return cell;
		}
	}
}
