// Stand-in for Android.Media of Mono.Android: EXIF orientation (read through SkiaSharp) and the media
// recorder.
using System;
using SkiaSharp;

namespace Android.Media
{
    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8,
    }

    /// <summary>
    /// Reads the EXIF tags of an image file; only the orientation is known.
    /// </summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        private readonly int? _orientation;

        public ExifInterface(string filename)
        {
            using (var codec = SKCodec.Create(filename) ?? throw new System.IO.IOException("Cannot read " + filename))
                _orientation = (int)codec.EncodedOrigin;
        }

        public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && _orientation.HasValue ? _orientation.Value : defaultValue;
    }

    /// <summary>
    /// Records audio and video; the stand-in device has no camera or microphone to record from.
    /// </summary>
    public class MediaRecorder : Java.Lang.Object
    {
        public void Release()
        {
        }
    }
}
