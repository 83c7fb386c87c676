using System;
using System.Globalization;
using Xamarin.Forms;

namespace Branding.Converters
{
    public class CountToBooleanConverter : IValueConverter
    {
        #region Methods ( IValueConverter )

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int. Zero and negative counts give false.
            return ((int)value) > 0;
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
