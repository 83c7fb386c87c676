/*
 * Turns a boolean into a colour taken from the app's resources. The binding parameter names a
 * family of colours, and the value picks its true or false member.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Branding.Converters
{
	public class BoolToColorConverter : IValueConverter
	{
        #region Methods ( IValueConverter )

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The parameter must be a string and the value must be a bool, or the casts throw. For
			// example, parameter "Status" becomes the keys "statusTrueColor" and
			// "statusFalseColor".
			string param = ((string)parameter).ToLower();
            var resources = Application.Current.Resources;

			return ((bool)value) ?
				resources[param+"TrueColor"] : 
				resources[param+"FalseColor"];
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

        #endregion Methods ( IValueConverter )
	}
}
