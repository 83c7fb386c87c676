/*
 * Picks one of two styles from the app's resources by a boolean. The binding parameter holds both
 * resource keys, separated by a colon.
 */
using System;
using Xamarin.Forms;
using System.Globalization;

namespace Branding.Converters
{
    public class BoolToTextStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // With parameter "Normal:Bold", false returns resource "Normal" and true returns
            // "Bold". A parameter without a colon fails when the value is true.
            var styles = ((string)parameter).Split(':');

            if ((bool)value)
                return Application.Current.Resources[styles[1]];
            else
                return Application.Current.Resources[styles[0]];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
