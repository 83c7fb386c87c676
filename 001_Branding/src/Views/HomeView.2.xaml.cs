/*
 * Builds the home page's view trees in code: a row of two bound shortcuts split by a one-unit
 * separator, and a grid item with a bound image above a bound label. The image and label of each
 * shortcut get their own tap recognizers. Both are bound to ShortcutCommand with that shortcut's
 * tag path as parameter, so tapping either one runs the same command. The separator color is
 * looked up in page resources first, then in application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

namespace Branding.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeView : ContentPage
	{
		private View CreateShortcutPairTemplate()
		{
			var row = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(0, 24, 0, 0)
			};
			// Paths such as Value1, Label1 and Tag1 resolve against the inherited BindingContext,
			// which must expose them.
			row.Children.Add(CreateShortcut("Value1", "Label1", "Tag1"));

			var separator = new BoxView
			{
				WidthRequest = 1,
				BackgroundColor = (Color)FindResource("SeparatorColor")
			};
			row.Children.Add(separator);

			row.Children.Add(CreateShortcut("Value2", "Label2", "Tag2"));

			var layout = new StackLayout { Orientation = StackOrientation.Vertical };
			layout.Children.Add(row);
			return layout;
		}

		private static View CreateShortcut(string imagePath, string labelPath, string tagPath)
		{
			var shortcut = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			var image = new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				HeightRequest = 58
			};
			image.SetBinding(Image.SourceProperty, imagePath);
			// Each view gets a new recognizer from CreateShortcutTap rather than sharing one.
			image.GestureRecognizers.Add(CreateShortcutTap(tagPath));
			shortcut.Children.Add(image);

			var label = new Label
			{
				Margin = new Thickness(0, 5, 0, 0),
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 14,
				WidthRequest = 150
			};
			label.SetBinding(Label.TextProperty, labelPath);
			label.GestureRecognizers.Add(CreateShortcutTap(tagPath));
			shortcut.Children.Add(label);

			return shortcut;
		}

		private static TapGestureRecognizer CreateShortcutTap(string tagPath)
		{
			var tap = new TapGestureRecognizer();
			tap.SetBinding(TapGestureRecognizer.CommandProperty, "ShortcutCommand");
			tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, tagPath);
			return tap;
		}

		private View CreateItemTemplate()
		{
			var grid = new Grid
			{
				WidthRequest = 130,
				RowSpacing = 0
			};
			// The first row is fixed at 90 units for the image, and the label row sizes to its
			// text.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(90) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var image = new Image
			{
				Aspect = Aspect.AspectFill,
				Margin = new Thickness(0, 0, 0, 5)
			};
			image.SetBinding(Image.SourceProperty, "ImageUri");
			grid.Children.Add(image);

			var label = new Label();
			Grid.SetRow(label, 1);
			label.SetBinding(Label.TextProperty, "Label");
			grid.Children.Add(label);

			return grid;
		}

		private object FindResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			// The application dictionary's indexer throws if the key is missing.
			return Application.Current.Resources[key];
		}
	}
}
