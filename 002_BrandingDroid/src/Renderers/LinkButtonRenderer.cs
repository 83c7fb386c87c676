/*
 * AppCompat button renderer that builds its native button from the borderless colored AppCompat
 * style. This gives a flat, link-like button with centered text.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Branding.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Branding.Droid.Renderers
{
	public class LinkButtonRenderer : ButtonRenderer
    {
		public LinkButtonRenderer() { }

		public LinkButtonRenderer(Context context) : base(context) { }

		protected override AppCompatButton CreateNativeControl()
        {
            // A style is applied through a themed context; the third argument takes an attribute.
            var btn = new AppCompatButton(new ContextThemeWrapper(Context, Resource.Style.Widget_AppCompat_Button_Borderless_Colored), null, 0) ;
            // Centers the text horizontally, and gravity centers it vertically inside the button.
            btn.TextAlignment = Android.Views.TextAlignment.Center;
            btn.Gravity = GravityFlags.CenterVertical;
            return btn;
		}
    }
}
