// Stand-in for the renderer, effect and activity bases of Xamarin.Forms' Android platform: a
// renderer gets its element when the platform takes the element on, and keeps the native view it
// makes for it.
using System;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        global::Android.Views.View NativeView { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer() : this(Forms.Context)
        {
        }

        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        global::Android.Views.View IVisualElementRenderer.NativeView => (global::Android.Views.View)Control ?? this;

        /// <summary>
        /// Only stores the element and raises OnElementChanged; Xamarin.Forms also follows the
        /// element's property changes, which nothing here does.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual TNativeView CreateNativeControl() => default(TNativeView);

        /// <summary>
        /// Only keeps the control; in Xamarin.Forms this also adds it to the renderer as its child
        /// view.
        /// </summary>
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class PageRenderer : global::Android.Views.ViewGroup, IVisualElementRenderer
    {
        public PageRenderer() : base(Forms.Context)
        {
        }

        public Page Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        global::Android.Views.View IVisualElementRenderer.NativeView => this;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (Page)element;
            OnElementChanged(new ElementChangedEventArgs<Page>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
        }
    }

    public class NavigationRenderer : global::Android.Views.ViewGroup
    {
        public NavigationRenderer() : base(Forms.Context)
        {
        }
    }

    public class CellRenderer : IRegisterable
    {
    }

    public class TextCellRenderer : CellRenderer
    {
    }

    public class ImageCellRenderer : TextCellRenderer
    {
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255), (int)(color.A * 255));
    }

    public class FormsAppCompatActivity : AppCompatActivity
    {
        /// <summary>Shows the app on this activity, then starts it.</summary>
        protected void LoadApplication(Application application) => Platform.Show(application);

        public override void OnBackPressed()
        {
            if (!Platform.SendBackButtonPressed())
                base.OnBackPressed();
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class ButtonRenderer : ViewRenderer<Button, AppCompatButton>
    {
        public ButtonRenderer()
        {
        }

        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(CreateNativeControl());
        }

        protected override AppCompatButton CreateNativeControl() => new AppCompatButton(Context, null, 0);
    }
}
