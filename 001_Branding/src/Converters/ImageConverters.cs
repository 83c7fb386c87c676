using System;
using System.Globalization;
using Dordatro.Mobile.Loyalty;
using Xamarin.Forms;

namespace Branding.Converters
{
    /// <summary>A check mark for true, a cross for false.</summary>
    public class BoolToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile(value is bool valid && valid ? "ic_valid.png" : "ic_invalid.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>The icon of a transaction: what it earned, or what it spent.</summary>
    public class TransactionTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var transaction = value as Transaction;
            return transaction == null ? null : ImageSource.FromFile(transaction.Count < 0 ? "ic_spent.png" : "ic_earned.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>A full star for the selected store, an empty one for the others.</summary>
    public class PdvSelectedToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile(value is bool selected && selected ? "ic_star.png" : "ic_star_border.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
