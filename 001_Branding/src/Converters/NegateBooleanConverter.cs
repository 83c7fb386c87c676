/*
 * Negates a bound boolean for bindings that need the opposite state. It has no reverse conversion.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Branding.Converters
{
    public class NegateBooleanConverter : IValueConverter
    {
        #region Methods ( IValueConverter )

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True becomes false and false becomes true. Null or any non-bool value also gives
            // true.
            return !(value is bool bValue) || !bValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion Methods ( IValueConverter )
    }
}
