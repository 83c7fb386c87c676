/*
 * Renders ShapeView on Android. OnElementChanged creates the native Shape once, passing it the
 * display density and the element. DrawChild paints a rounded rectangle behind each child, either
 * in a solid color or a vertical gradient and sized in pixels from the element's bounds. It then
 * clips the child to that outline and restores the canvas afterwards. Any failure while building
 * the shape is swallowed, so the child is still drawn, just without the shape.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Branding.Droid.Renderers;
using Android.Content;
using Android.Graphics;
using System;
using Branding.Controls;

[assembly: ExportRenderer(typeof(ShapeView), typeof(ShapeRenderer))]
namespace Branding.Droid.Renderers
{
    public class ShapeRenderer : ViewRenderer<ShapeView, Shape>
    {
        public ShapeRenderer() : base()
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<ShapeView> e)
        {
            base.OnElementChanged(e);

            // The native control is created only on first attachment. Element swaps and detaching
            // leave it alone.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            SetNativeControl(new Shape(Resources.DisplayMetrics.Density, Context)
            {
                ShapeView = Element
            });
        }

        protected override bool DrawChild(global::Android.Graphics.Canvas canvas, global::Android.Views.View child, long drawingTime)
        {
            // The save count is taken before any Save, so RestoreToCount undoes the clip below
            // even when an exception interrupts the drawing.
            var saveCount = canvas.SaveCount;

            // Errors such as a malformed color string (Convert.ToInt32 throwing) skip the rest of
            // the shape, and the catch ignores them.
            try
            {
                float density = Forms.Context.Resources.DisplayMetrics.Density;
                // Converts device-independent units to pixels, rounding up. For example, width 100
                // at density 2.0 gives 200.5, which becomes 201.
                int width = (int)Math.Ceiling(Element.Bounds.Width * density + .5);
                int height = (int)Math.Ceiling(Element.Bounds.Height * density + .5);

                var rect = new RectF(new global::Android.Graphics.Rect(0, 0, width, height));

                float topLeftCornerRadius = 0;
                float topRightCornerRadius = 0;
                float bottomLeftCornerRadius = 0;
                float bottomRightCornerRadius = 0;

                float cornerRadius = Element.CornerRadius;
                float scaledCornerRadius = 0;

                if (cornerRadius > 0)
                {
                    // For example, a radius of 8 at density 3.0 gives 24.5, which rounds up to 25
                    // pixels.
                    scaledCornerRadius = (float)Math.Ceiling(cornerRadius * density + .5f);
                    // RoundCorners containing both "BottomLeft" and "TopRight" rounds only that
                    // diagonal pair. Any other value rounds all four corners.
                    if (Element.RoundCorners.IndexOf("BottomLeft") >= 0 && Element.RoundCorners.IndexOf("TopRight") >= 0)
                    {
                        topRightCornerRadius = scaledCornerRadius;
                        bottomLeftCornerRadius = scaledCornerRadius;
                    }
                    else
                    {
                        topLeftCornerRadius = scaledCornerRadius;
                        topRightCornerRadius = scaledCornerRadius;
                        bottomRightCornerRadius = scaledCornerRadius;
                        bottomLeftCornerRadius = scaledCornerRadius;
                    }
                }

                // AddRoundRect takes an x and a y radius for each corner, in order: top-left,
                // top-right, bottom-right, bottom-left.
                float[] outerRadii = new float[]
                {
                    topLeftCornerRadius,    topLeftCornerRadius,
                    topRightCornerRadius,   topRightCornerRadius,
                    bottomRightCornerRadius,bottomRightCornerRadius,
                    bottomLeftCornerRadius, bottomLeftCornerRadius
                };

                Path path = new Path();
                path.AddRoundRect(rect, outerRadii, Path.Direction.Ccw);


                Paint paint = new Paint();

                // Both colors must be non-empty "r,g,b,a" strings, with alpha given in percent.
                // For example, "255,0,0,50" gives alpha 50*255/100 = 127 with integer division.
                if (Element.StartColor != "" && Element.EndColor != "")
                {
                    var rgbas = new string[4];
                    rgbas = Element.StartColor.Split(',');
                    int redS = Convert.ToInt32(rgbas[0]);
                    int greenS = Convert.ToInt32(rgbas[1]);
                    int blueS = Convert.ToInt32(rgbas[2]);
                    int alphaS = Convert.ToInt32(rgbas[3]) * 255 / 100;
                    rgbas = Element.EndColor.Split(',');
                    int redE = Convert.ToInt32(rgbas[0]);
                    int greenE = Convert.ToInt32(rgbas[1]);
                    int blueE = Convert.ToInt32(rgbas[2]);
                    int alphaE = Convert.ToInt32(rgbas[3]) * 255 / 100;

                    // The gradient runs vertically from the top edge to the pixel height. Mirror
                    // reflects it beyond that range.
                    var gradient = new LinearGradient(
                        0,
                        0,
                        0,
                        height,
                        Xamarin.Forms.Color.FromRgba(redS, greenS, blueS, alphaS).ToAndroid(),
                        Xamarin.Forms.Color.FromRgba(redE, greenE, blueE, alphaE).ToAndroid(),
                        global::Android.Graphics.Shader.TileMode.Mirror);
                    paint.Dither = true;
                    paint.SetShader(gradient);
                }
                else
                    paint.Color = Element.Color.ToAndroid();

                paint.AntiAlias = true;
                paint.SetStyle(Paint.Style.Fill);

                canvas.DrawPath(path, paint);
                // The paint is disposed once the fill is drawn, since only the path is needed for
                // clipping.
                paint.Dispose();

                // Clipping to the path after filling keeps child views inside the rounded shape,
                // until the canvas is restored after the child.
                canvas.Save();
                canvas.ClipPath(path);
                path.Dispose();
            }
            catch (Exception)
            {
            }

            // The child is drawn into the clipped canvas, and restoring to the saved count then
            // removes the clip for later drawing.
            var drawn = base.DrawChild(canvas, child, drawingTime);
            canvas.RestoreToCount(saveCount);
            return drawn;
        }
    }
}
