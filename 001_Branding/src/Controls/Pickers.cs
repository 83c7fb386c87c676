using System;
using Xamarin.Forms;

namespace Branding.Controls
{
    /// <summary>A date picker whose date may be left empty: NullableDate is null until a date is picked.</summary>
    public class NullableDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is DateTime date)
                    ((NullableDatePicker)bindable).Date = date;
            });

        public NullableDatePicker()
        {
            DateSelected += (sender, e) => NullableDate = e.NewDate;
        }

        public DateTime? NullableDate { get => (DateTime?)GetValue(NullableDateProperty); set => SetValue(NullableDateProperty, value); }
    }

    /// <summary>A camera view that reads a barcode into Barcode.</summary>
    public class Scanner : View
    {
        public static readonly BindableProperty BarcodeProperty = BindableProperty.Create(nameof(Barcode), typeof(string), typeof(Scanner), null, BindingMode.TwoWay);

        public string Barcode { get => (string)GetValue(BarcodeProperty); set => SetValue(BarcodeProperty, value); }
    }

    /// <summary>An image that the platform lets the user pinch to zoom.</summary>
    public class ZoomImage : Image
    {
    }
}
