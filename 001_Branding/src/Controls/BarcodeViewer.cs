/*
 * Image that shows a barcode: setting Barcode runs GenerateContent, which picks a pixel size and
 * sets Source to a stream from the IBarcodeRenderer that DependencyService returns.
 */
using System;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;

namespace Branding.Controls
{
    public class BarcodeViewer : Image
    {
        public BarcodeViewer()
        {
            Aspect = Aspect.AspectFit;
        }

        public string Barcode
        {
            get => (string)GetValue(BarcodeProperty);
            set => SetValue(BarcodeProperty, value);
        }

        public Action<byte[]> RenderImageImp { get; set; }

        public static readonly BindableProperty BarcodeProperty = BindableProperty.Create(
            nameof(Barcode), typeof(string), typeof(BarcodeViewer), default(string), BindingMode.OneWay,
            null, GenerateContent, null, null);

        /// <summary>
        /// A null value keeps the current image, and because the size is read only here, later size
        /// requests do not redraw the barcode.
        /// </summary>
        private static void GenerateContent(BindableObject sender, object oldValue, object newValue)
        {
            if (newValue == null)
                return;

            var imageView = (BarcodeViewer)sender;

            int height = 0;
            int width = 0;

            // The cast truncates, so a HeightRequest of 0.5 or the unset -1 falls back to 48, and
            // 60.7 gives 60.
            if ((int)imageView.HeightRequest > 0)
            {
                height = (int)imageView.HeightRequest;
            }
            else
            {
                
                height = 48;
            }

            if ((int)imageView.WidthRequest > 0)
            {
                width = (int)imageView.WidthRequest;
            }
            else
            {
                
                width = 450;
            }

            // The renderer runs only when the stream is opened, and any exception it throws yields
            // a null stream.
            imageView.Source = ImageSource.FromStream(() =>
            {
                try
                {
                    return DependencyService.Get<IBarcodeRenderer>().GenerateBarcode((string)newValue, height, width);
                }
                catch (Exception)
                {
                    return null;
                }
            });
        }

    }
}
