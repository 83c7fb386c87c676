/*
 * A Label that carries a bindable float line count, defaulting to one.
 */
using System.Linq.Expressions;
using Xamarin.Forms;

namespace Branding.Controls
{
    public class MultiLineLabel : Label
    {
        /// <summary>
        /// The generic overload names the property through an expression, and the float default
        /// matches the property's type.
        /// </summary>
        public static readonly BindableProperty LinesProperty =
            BindableProperty.Create<MultiLineLabel, float>(s => s.Lines, 1);

        public float Lines
        {
            get 
            {
                return (float)GetValue(LinesProperty);
            }
            set { SetValue(LinesProperty, value); }
        }
    }
}
