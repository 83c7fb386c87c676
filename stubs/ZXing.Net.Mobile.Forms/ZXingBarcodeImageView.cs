// Stand-in for ZXing.Net.Mobile.Forms' barcode view: an Image whose source is the barcode that
// ZXing.Net draws for the value, as a PNG.
using System;
using System.IO;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Redraw);
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), "", propertyChanged: Redraw);
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), new EncodingOptions(), propertyChanged: Redraw);

        public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }

        public string BarcodeValue { get => (string)GetValue(BarcodeValueProperty); set => SetValue(BarcodeValueProperty, value); }

        public EncodingOptions BarcodeOptions { get => (EncodingOptions)GetValue(BarcodeOptionsProperty); set => SetValue(BarcodeOptionsProperty, value); }

        /// <summary>The PNG drawn for the current value, or null when the value can't be drawn in the format.</summary>
        public byte[] Png { get; private set; }

        /// <summary>
        /// Draws in the view itself on each property change; in ZXing.Net.Mobile.Forms a platform
        /// renderer draws the barcode.
        /// </summary>
        private static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            view.Png = null;
            if (!string.IsNullOrEmpty(view.BarcodeValue))
            {
                try
                {
                    var pixels = new BarcodeWriterPixelData { Format = view.BarcodeFormat, Options = view.BarcodeOptions ?? new EncodingOptions() }.Write(view.BarcodeValue);
                    view.Png = Stubs.Png.Encode(pixels.Width, pixels.Height, pixels.Pixels);
                }
                catch (ArgumentException)
                {
                }
            }
            var png = view.Png;
            view.Source = png == null ? null : ImageSource.FromStream(() => new MemoryStream(png));
        }
    }
}
