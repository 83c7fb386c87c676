/*
 * Extends the Lottie animation view with one bindable color, AnimationColor, which starts as
 * transparent and binds two-way unless a binding says otherwise; the class only stores the value.
 */
using Lottie.Forms;
using Xamarin.Forms;

namespace Branding.Controls
{
    public class ExtendedAnimationView : AnimationView
    {
        /// <summary>
        /// The default is a Color value, matching the declared return type.
        /// </summary>
        public static readonly BindableProperty AnimationColorProperty =
        BindableProperty.Create(propertyName: "AnimationColor",
                                returnType: typeof(Color),
                                declaringType: typeof(ExtendedAnimationView),
                                defaultValue: Color.Transparent,
                                defaultBindingMode: BindingMode.TwoWay);

        public Color AnimationColor
        {
            get { return (Color)GetValue(AnimationColorProperty); }
            set { SetValue(AnimationColorProperty, value); }
        }
    }
}
