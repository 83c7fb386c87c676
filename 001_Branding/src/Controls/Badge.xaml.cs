/*
 * Badge control built on a Grid: the compiled XAML loaded in the constructor supplies the visuals,
 * while this class exposes Text, Color and TextStyle as two-way bindable properties and widens the
 * measured size.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Badge : Grid
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Badge), default(string), BindingMode.TwoWay);
		public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Badge), Color.White, BindingMode.TwoWay);
		/// <summary>
		/// When no style is set, OnCreateDefaultValue creates the default for each instance from
		/// the application resources, so Application.Current must exist by the time the value is
		/// first read.
		/// </summary>
		public static readonly BindableProperty TextStyleProperty = BindableProperty.Create(nameof(TextStyle), typeof(Style), typeof(Badge), default(Style), BindingMode.TwoWay, null, null, null, null, OnCreateDefaultValue);

		public Badge()
		{
			InitializeComponent();
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		public Style TextStyle
		{
			get { return (Style)GetValue(TextStyleProperty); }
			set { SetValue(TextStyleProperty, value); }
		}

		/// <summary>
		/// Keeps the Grid's measured heights and adds width: a 40-wide request becomes 55, and a
		/// 40-wide minimum becomes 50.
		/// </summary>
		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var baseMeasure = base.OnMeasure(widthConstraint, heightConstraint);

			//Extend width to have more spaces
			var request = new Size(baseMeasure.Request.Width + 15, baseMeasure.Request.Height);
			var minimum = new Size(baseMeasure.Minimum.Width + 10, baseMeasure.Minimum.Height);

			return new SizeRequest(request, minimum);
		}

		private static object OnCreateDefaultValue(BindableObject target)
		{
			return Application.Current.Resources["DefaultBadgeLabelStyle"];
		}
	}
}
