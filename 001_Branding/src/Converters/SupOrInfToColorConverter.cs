/*
 * Colors a double red when it is below a threshold and green otherwise. The threshold is the
 * converter parameter, given either as a double or as a Binding that is resolved through a
 * temporary bindable object's Data property.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Branding.Converters
{
    public class SupOrInfToColorConverter : IValueConverter
    {
        public SupOrInfToColorConverter()
        {

        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws if the value is null or not a boxed double.
            var target = (double)value;
            // Stays 0 when the parameter is null or another type, such as an int or a string.
            double condition = 0;
            if (parameter is double)
                condition = (double)parameter;
            else if (parameter is Binding)
            {
                var binding = (Binding)parameter;
                // No BindingContext is set, so the Binding resolves only if it names its own
                // Source; otherwise Data keeps its default of 0.
                var bindable = new InternalBindableObject();
                bindable.SetBinding(InternalBindableObject.DataProperty, binding);
                condition = bindable.Data;
            }

            // A value equal to the threshold returns green, so 5 against 5 is green.
            if (target < condition)
                return Color.Red;
            else
                return Color.Green;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }
    public class InternalBindableObject : BindableObject
    {
        public static readonly BindableProperty DataProperty = BindableProperty.Create("Data", typeof(double),
    typeof(InternalBindableObject), default(double));

        public double Data
        {
            get { return (double)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
