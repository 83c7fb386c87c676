/*
 * Maps an int count to a visibility-style boolean: a count of zero gives false and any other count
 * gives true. The parameter "inverse" reverses this.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Branding.Converters
{
    public class CountToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With "inverse" (any case), a count of 0 gives true and 3 gives false. The value must
            // be an int, or the cast throws.
            bool inverse = "inverse".Equals((string)parameter, StringComparison.OrdinalIgnoreCase);
            if ((int)value == 0)
            {
                return inverse ? true : false;
            }
            return inverse ? false : true;            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
