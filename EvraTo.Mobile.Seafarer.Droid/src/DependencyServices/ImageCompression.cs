using System.IO;
using Android.Graphics;
using EvraTo.Mobile.Seafarer.Interface;

namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// Re-encodes images as JPEG to make uploads smaller.
    /// </summary>
    public class ImageCompression : IImageCompressionService
    {
        /// <summary>
        /// The image as a JPEG of the given quality (0-100). The file it came from is left as it
        /// is. Bytes that are no image come back unchanged.
        /// </summary>
        public byte[] CompressImage(byte[] imageData, string destinationPath, int compressionPercentage)
        {
            using (var bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length))
            {
                return bitmap == null ? imageData : ToJpeg(bitmap, compressionPercentage);
            }
        }

        /// <summary>
        /// The image scaled to the given size, as a JPEG of full quality.
        /// </summary>
        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            using (var bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length))
            {
                if (bitmap == null)
                    return imageData;
                using (var resized = Bitmap.CreateScaledBitmap(bitmap, (int)width, (int)height, false))
                {
                    return ToJpeg(resized, 100);
                }
            }
        }

        private static byte[] ToJpeg(Bitmap bitmap, int quality)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, quality, stream);
                return stream.ToArray();
            }
        }
    }
}
