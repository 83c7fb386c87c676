using System;
using System.Globalization;
using Xamarin.Forms;


namespace Branding.Converters
{
    public class BoolToTextStyleConverter : IValueConverter
    {
        #region Methods ( IValueConverter )

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter becomes empty, so the lookup falls back to the keys "TrueStyle" and
            // "FalseStyle". "Header" with false looks up "headerFalseStyle".
            string param = (((string)parameter) ?? string.Empty).ToLower();
            var resources = Application.Current.Resources;

            // The value must be a boxed bool.
            return ((bool)value) ?
                resources[param + "TrueStyle"] :
                resources[param + "FalseStyle"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion Methods ( IValueConverter )
    }
}
