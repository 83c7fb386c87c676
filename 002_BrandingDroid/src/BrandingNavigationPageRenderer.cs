/*
 * A navigation renderer subclass whose OnDraw only calls the base drawing and adds no behavior.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;

namespace Branding.Droid
{
    public class BrandingNavigationPageRenderer : NavigationRenderer
    {
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
        }
	}
}
