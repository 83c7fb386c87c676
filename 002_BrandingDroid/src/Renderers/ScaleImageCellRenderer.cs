/*
 * Registers the stock image cell renderer for ScaleImageCell, so these cells render exactly like
 * standard image cells on Android.
 */
using Android.Content;
using Android.Widget;
using Branding.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Branding.Controls.ScaleImageCell), typeof(ScaleImageCellRenderer))]
namespace Branding.Droid.Renderers
{
	public class ScaleImageCellRenderer : ImageCellRenderer
    {
    }
}
