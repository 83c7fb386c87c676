/*
 * A Grid-based badge whose children come from XAML built by InitializeComponent. It exposes its
 * text, colour and text style as bindable properties and widens its measured size so the content
 * gets extra horizontal room.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;

namespace Branding.Controls
{
    public partial class CornerBadge : Grid
    {
        /// <summary>
        /// Text defaults to null.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CornerBadge), null);
        /// <summary>
        /// Colour defaults to white when never set or bound.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CornerBadge), Color.White);
        public static readonly BindableProperty TextStyleProperty = BindableProperty.Create(nameof(TextStyle), typeof(Style), typeof(CornerBadge), default(Style));

        public CornerBadge()
        {
            // This must run in the constructor so the XAML children exist before any binding
            // reaches them.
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
        /// Widens the base measurement while keeping heights unchanged. For example, a base request
        /// of 40x20 with minimum 30x20 becomes 55x20 with minimum 40x20.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = base.OnMeasure(widthConstraint, heightConstraint);

            var request = new Size(size.Request.Width + 15, size.Request.Height);
            var minimum = new Size(size.Minimum.Width + 10, size.Minimum.Height);

            return new SizeRequest(request, minimum);
        }
    }
}
