// Stand-in for Android.Graphics: bitmaps hold their pixels (or the encoded picture they were
// decoded from) and compress to PNG for real; like a renderer, the canvas draws nothing.
using System;
using System.IO;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static readonly Color Black = new Color(0, 0, 0, 255);
        public static readonly Color White = new Color(255, 255, 255, 255);
    }

    public class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(Rect rect)
        {
        }
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode { Clamp, Repeat, Mirror }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile)
        {
        }
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Fill, Stroke, FillAndStroke }

        public bool Dither { get; set; }
        public bool AntiAlias { get; set; }
        public Color Color { get; set; }

        public Shader SetShader(Shader shader) => shader;

        public void SetStyle(Style style)
        {
        }
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction { Cw, Ccw }

        public void AddRoundRect(RectF rect, float[] radii, Direction direction)
        {
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public void DrawPath(Path path, Paint paint)
        {
        }

        /// <summary>The states saved and not yet restored, the first included.</summary>
        public int SaveCount { get; private set; } = 1;

        public int Save() => SaveCount++;

        public void RestoreToCount(int saveCount) => SaveCount = saveCount;

        public bool ClipPath(Path path) => true;
    }

    public class Bitmap : Java.Lang.Object
    {
        public enum CompressFormat { Jpeg, Png, Webp }

        public enum Config { Argb8888 }

        private readonly byte[] bgra;
        private readonly byte[] encoded;

        private Bitmap(int width, int height, byte[] bgra, byte[] encoded)
        {
            Width = width;
            Height = height;
            this.bgra = bgra;
            this.encoded = encoded;
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, new byte[width * height * 4], null);

        /// <summary>A picture kept as it was encoded.</summary>
        internal static Bitmap FromEncoded(byte[] encoded) => new Bitmap(0, 0, null, encoded);

        public void SetPixel(int x, int y, int argb)
        {
            var i = (y * Width + x) * 4;
            bgra[i] = (byte)argb;
            bgra[i + 1] = (byte)(argb >> 8);
            bgra[i + 2] = (byte)(argb >> 16);
            bgra[i + 3] = (byte)(argb >> 24);
        }

        /// <summary>Writes the picture: a decoded picture as it came, a drawn one as a PNG.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Format and quality are ignored. Android re-encodes to the format asked, but here a
            // JPEG request still gives PNG or the original bytes.
            var bytes = encoded ?? Stubs.Png.Encode(Width, Height, bgra);
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the stream holds no picture, as Android answers.</summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            // Any non-empty bytes count as a picture, with width and height 0. Android decodes the
            // size and returns null for data it cannot decode.
            return memory.Length == 0 ? null : Bitmap.FromEncoded(memory.ToArray());
        }
    }

    public class AndroidBitmapInfo
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public static class AndroidBitmap
    {
        public static AndroidBitmapInfo GetBitmapInfo(this Bitmap bitmap) => new AndroidBitmapInfo { Width = bitmap.Width, Height = bitmap.Height };
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable(int id, Android.Graphics.Rect bounds)
        {
            Id = id;
            Bounds = bounds;
        }

        /// <summary>The resource the drawable was made from.</summary>
        public int Id { get; }

        public Android.Graphics.Rect Bounds { get; }
    }
}
