/*
 * Contract that turns text content into a barcode stream; height comes before width in the
 * parameters.
 */
using System.IO;

namespace Branding
{
    public interface IBarcodeRenderer
    {
        Stream GenerateBarcode(string content, int height, int width);
    }
}
