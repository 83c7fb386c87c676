using System;
using System.Globalization;
using Xamarin.Forms;

namespace Branding.Converters
{
    public class NullToBooleanConverter : IValueConverter
    {
        #region Methods ( IValueConverter )

        /// <summary>
        /// Returns true for any non-null value, including an empty string or zero.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        /// <summary>
        /// Binding back to the source is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion Methods ( IValueConverter )
    }
}
