/*
 * Adds a bindable float BorderRadius to the standard image, starting at 0 and binding two-way by
 * default; the class itself only stores the value.
 */
using Xamarin.Forms;

namespace Branding.Controls
{
    public class RoundedImage : Image
    {
        /// <summary>
        /// The default is written as 0f so that it matches the float return type.
        /// </summary>
        public static readonly BindableProperty BorderRadiusProperty =
           BindableProperty.Create(propertyName: nameof(BorderRadius),
                                   returnType: typeof(float),
                                   declaringType: typeof(RoundedImage),
                                   defaultValue: 0f,
                                   defaultBindingMode: BindingMode.TwoWay);

        public float BorderRadius
        {
            get { return (float)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }
    }
}
