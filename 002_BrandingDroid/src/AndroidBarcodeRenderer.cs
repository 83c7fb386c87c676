/*
 * Renders a string as an EAN-13 barcode image with a 10-unit margin and returns it as a PNG
 * stream. It is registered with the Xamarin.Forms dependency service as the Android
 * IBarcodeRenderer.
 */
using System.IO;
using Android.Graphics;
using Branding.Droid;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidBarcodeRenderer))]
namespace Branding.Droid
{
    public class AndroidBarcodeRenderer : IBarcodeRenderer
    {
        public Stream GenerateBarcode(string content, int height, int width)
        {
            var writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.EAN_13;
            writer.Options = new EncodingOptions { Width = width, Height = height, Margin = 10 };
            writer.Renderer = new BitmapRenderer();
            var resultBitmap = writer.Write(content);
            var stream = new MemoryStream();
            resultBitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            // Rewinds the stream so the caller reads the PNG from its first byte, not from the end
            // where Compress left it.
            stream.Position = 0;

            return stream;
        }
    }
}
