// Stand-in for Android.Graphics colours, drawables and paint flags of Mono.Android.
namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            _argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public byte A => (byte)((_argb >> 24) & 0xFF);

        public byte R => (byte)((_argb >> 16) & 0xFF);

        public byte G => (byte)((_argb >> 8) & 0xFF);

        public byte B => (byte)(_argb & 0xFF);

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color DarkGray => new Color(unchecked((int)0xFF444444));

        public static Color Transparent => new Color(0);

        public static Color Rgb(int red, int green, int blue) => new Color((byte)red, (byte)green, (byte)blue, 255);

        public int ToArgb() => _argb;

        public override string ToString() => $"#{(uint)_argb:X8}";
    }

    [System.Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        UnderlineText = 8,
        StrikeThruText = 16,
    }

    /// <summary>
    /// Holds no texture here, unlike Android's, which is built on an OpenGL texture name.
    /// </summary>
    public class SurfaceTexture : Java.Lang.Object
    {
    }
}

namespace Android.Graphics.Drawables
{
    using Android.Graphics;

    public abstract class Drawable : Java.Lang.Object
    {
        public virtual Drawable Current => this;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
        Line = 2,
        Ring = 3,
    }

    /// <summary>
    /// A shape with a fill, a stroke and rounded corners; it keeps what was set so that it can be read.
    /// </summary>
    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }

        public Color Color { get; private set; }

        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        public float CornerRadius { get; private set; }

        public void SetShape(ShapeType shape) => Shape = shape;

        public void SetColor(Color argb) => Color = argb;

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public void SetCornerRadius(float radius) => CornerRadius = radius;
    }
}
