using System;
using System.Globalization;
using Xamarin.Forms;

namespace Branding.Converters
{
    public class NullToBooleanConverter : IValueConverter
    {
        #region Methods ( IValueConverter )

        /// <summary>
        /// Returns true for any non-null value, including an empty string or zero; the parameter
        /// "inverse" (any case) flips it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value != null) != "inverse".Equals(parameter as string, StringComparison.OrdinalIgnoreCase);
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
