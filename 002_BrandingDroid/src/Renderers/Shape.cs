/*
 * Draws a ShapeView as a filled circle or, for CircleIndicator, a ring outline, scaled from layout
 * units to pixels by the density given at construction; a Box or an unset ShapeView draws nothing.
 */
using Android.Content;
using Android.Graphics;
using Branding.Controls;

namespace Branding.Droid.Renderers
{
    /// <summary>The native view of a ShapeView: circles are drawn here, boxes by ShapeRenderer around its child.</summary>
    public class Shape : Android.Views.View
    {
        private readonly float density;

        public Shape(float density, Context context) : base(context)
        {
            this.density = density;
        }

        public ShapeView ShapeView { get; set; }

        protected override void OnDraw(Canvas canvas)
        {
            if (ShapeView == null || ShapeView.ShapeType == ShapeType.Box)
                return;
            // The circle fits the smaller side: a 40 × 60 view at density 2.5 gives size 100, so
            // every corner radius is 50 and the rounded square becomes a circle at the top-left.
            var size = (int)(System.Math.Min(ShapeView.Width, ShapeView.Height) * density);
            var path = new Path();
            path.AddRoundRect(new RectF(new Rect(0, 0, size, size)), new float[] { size / 2f, size / 2f, size / 2f, size / 2f, size / 2f, size / 2f, size / 2f, size / 2f }, Path.Direction.Cw);
            var paint = new Paint { AntiAlias = true, Color = Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid(ShapeView.Color) };
            paint.SetStyle(ShapeView.ShapeType == ShapeType.CircleIndicator ? Paint.Style.Stroke : Paint.Style.Fill);
            canvas.DrawPath(path, paint);
        }
    }
}
