using Xamarin.Forms;

namespace Branding.Controls
{
    /// <summary>
    /// A box or circle drawn by the platform's shape renderer, filled with Color or with a
    /// vertical gradient from StartColor to EndColor ("r,g,b,alpha%"); RoundCorners lists the
    /// corners to round ("TopRight,BottomLeft"), all of them when empty.
    /// </summary>
    public class ShapeView : BoxView
    {
        public static readonly BindableProperty ShapeTypeProperty = BindableProperty.Create(nameof(ShapeType), typeof(ShapeType), typeof(ShapeView), ShapeType.Box);
        public static new readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(ShapeView), 0f);
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(string), typeof(ShapeView), "");
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(string), typeof(ShapeView), "");
        public static readonly BindableProperty RoundCornersProperty = BindableProperty.Create(nameof(RoundCorners), typeof(string), typeof(ShapeView), "");

        public ShapeType ShapeType { get => (ShapeType)GetValue(ShapeTypeProperty); set => SetValue(ShapeTypeProperty, value); }

        public new float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        public string StartColor { get => (string)GetValue(StartColorProperty); set => SetValue(StartColorProperty, value); }

        public string EndColor { get => (string)GetValue(EndColorProperty); set => SetValue(EndColorProperty, value); }

        public string RoundCorners { get => (string)GetValue(RoundCornersProperty); set => SetValue(RoundCornersProperty, value); }
    }
}
