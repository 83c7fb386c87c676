using System.IO;
using Branding.Droid.Renderers;
using Branding.Views.Receipts;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(LiveCameraPage), typeof(LiveCameraPageRenderer))]
namespace Branding.Droid.Renderers
{
    /// <summary>
    /// The camera page: each time it shows, it takes a picture with the device's camera and hands
    /// it to the page; backing out of the camera leaves the page.
    /// </summary>
    public class LiveCameraPageRenderer : PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement is LiveCameraPage page)
                page.Appearing += async (sender, args) =>
                {
                    var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
                    if (photo == null)
                    {
                        await page.Navigation.PopAsync();
                        return;
                    }
                    using (var picture = new MemoryStream())
                    {
                        photo.GetStream().CopyTo(picture);
                        await page.SetImage(picture.ToArray());
                    }
                };
        }
    }
}
