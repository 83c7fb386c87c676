// Stand-in for Android.Views, Android.Widget, Android.Text and the support library's widgets:
// views keep their state and pass touches to their listeners; nothing is drawn on a screen.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Method;

namespace Android.Views
{
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    /// <summary>A context whose theme is the given style.</summary>
    public class ContextThemeWrapper : Android.Content.Context
    {
        public ContextThemeWrapper(Android.Content.Context context, int themeResId)
        {
        }
    }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17 }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    public class MotionEvent : Java.Lang.Object
    {
        /// <summary>A touch at x pixels from the view's own left edge.</summary>
        public MotionEvent(MotionEventActions action, float x)
        {
            Action = action;
            this.x = x;
        }

        private readonly float x;

        public MotionEventActions Action { get; }
        public float GetX() => x;
    }

    public class View : Java.Lang.Object
    {
        private IOnTouchListener touchListener;

        public View(Context context) => Context = context;

        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context.Resources;

        /// <summary>Where the view stands in its parent, in pixels.</summary>
        public int Left { get; set; }
        /// <summary>
        /// Android's views measure 0 wide until laid out; here they are 600 pixels by default.
        /// </summary>
        public int Right { get; set; } = 600;
        public int Width => Right - Left;
        public TextAlignment TextAlignment { get; set; }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        /// <summary>Draws the view on a canvas.</summary>
        public void Draw(Canvas canvas) => OnDraw(canvas);

        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

        /// <summary>A touch on the view, handed to its listener.</summary>
        public bool DispatchTouchEvent(MotionEvent e) => touchListener?.OnTouch(this, e) ?? false;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime)
        {
            child?.Draw(canvas);
            return true;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Done = 6 }
}

namespace Android.Text
{
    public enum InputTypes { ClassText = 1, TextVariationPassword = 128 }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod
    {
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        private Drawable[] compoundDrawables = new Drawable[4];

        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
        public ITransformationMethod TransformationMethod { get; set; }
        public Android.Views.GravityFlags Gravity { get; set; }

        /// <summary>Size of a drawable of the resources, in pixels.</summary>
        public const int DrawableSize = 48;

        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom)
        {
            // Every drawable gets 48 pixels square; Android uses each drawable's own intrinsic
            // size.
            Drawable Make(int id) => id == 0 ? null : new Drawable(id, new Rect(0, 0, DrawableSize, DrawableSize));
            compoundDrawables = new[] { Make(start), Make(top), Make(end), Make(bottom) };
        }

        public Drawable[] GetCompoundDrawables() => compoundDrawables;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace Android.Support.V7.Widget
{
    public class AppCompatButton : Android.Widget.Button
    {
        public AppCompatButton(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context)
        {
        }
    }
}
