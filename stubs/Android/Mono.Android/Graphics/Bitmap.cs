// Stand-in for Android.Graphics.Bitmap, BitmapFactory and Matrix of Mono.Android: decoding, scaling,
// rotating and JPEG encoding are handed on to SkiaSharp.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        private SKBitmap _pixels;

        internal Bitmap(SKBitmap pixels)
        {
            _pixels = pixels;
        }

        public int Width => Pixels.Width;

        public int Height => Pixels.Height;

        public bool IsRecycled => _pixels == null;

        internal SKBitmap Pixels => _pixels ?? throw new InvalidOperationException("Can't use a recycled bitmap");

        /// <summary>
        /// Writes the bitmap to the stream in the format, at the quality (0-100) for JPEG.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(Pixels))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        /// <summary>
        /// The work runs synchronously on the caller's thread, and an already completed task is
        /// returned, unlike Mono.Android, which runs the encoding asynchronously.
        /// </summary>
        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) => Task.FromResult(Compress(format, quality, stream));

        public void Recycle()
        {
            _pixels?.Dispose();
            _pixels = null;
        }

        /// <summary>
        /// Disposing here also frees the pixels, as Recycle does, whereas in Mono.Android Dispose
        /// only drops the managed handle to the Java bitmap.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Recycle();
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest);
            return new Bitmap(src.Pixels.Resize(new SKImageInfo(dstWidth, dstHeight, src.Pixels.ColorType, src.Pixels.AlphaType), sampling));
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => CreateBitmap(source, x, y, width, height, null, false);

        /// <summary>
        /// Copies the region of the source, transformed by the matrix; the result is as large as the
        /// transformed region.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
                throw new ArgumentException("x + width must be <= bitmap.width() and y + height must be <= bitmap.height()");
            // A new bitmap is always made here, whereas Android may return the source bitmap
            // itself when the region is the whole bitmap and the matrix is identity.
            var transform = m?.Value ?? SKMatrix.Identity;
            var bounds = transform.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), source.Pixels.ColorType, source.Pixels.AlphaType);
            using (var canvas = new SKCanvas(result))
            using (var image = SKImage.FromBitmap(source.Pixels))
            using (var paint = new SKPaint())
            {
                canvas.Clear(SKColors.Transparent);
                canvas.SetMatrix(SKMatrix.CreateTranslation(-bounds.Left, -bounds.Top).PreConcat(transform));
                var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest);
                canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), sampling, paint);
            }
            return new Bitmap(result);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            private CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);

            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);

            public static CompressFormat Webp { get; } = new CompressFormat(SKEncodedImageFormat.Webp);

            internal SKEncodedImageFormat Format { get; }
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Decodes an image file, or gives null when the file can't be decoded.
        /// </summary>
        public static Bitmap DecodeFile(string pathName)
        {
            try
            {
                var pixels = SKBitmap.Decode(pathName);
                return pixels == null ? null : new Bitmap(pixels);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes an encoded image, or gives null when the bytes can't be decoded.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var pixels = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return pixels == null ? null : new Bitmap(pixels);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value { get; private set; } = SKMatrix.Identity;

        public bool PostRotate(float degrees)
        {
            Value = Value.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }
}
