// Stand-in for Android.Webkit.MimeTypeMap of Mono.Android: the MIME types of file extensions.
using System.Collections.Generic;

namespace Android.Webkit
{
    /// <summary>
    /// Looks up MIME types in a fixed table of fifteen lower-case extensions and gives null for any
    /// other; Android's map knows many more.
    /// </summary>
    public class MimeTypeMap : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            ["jpg"] = "image/jpeg",
            ["jpeg"] = "image/jpeg",
            ["png"] = "image/png",
            ["gif"] = "image/gif",
            ["bmp"] = "image/bmp",
            ["webp"] = "image/webp",
            ["heic"] = "image/heic",
            ["pdf"] = "application/pdf",
            ["txt"] = "text/plain",
            ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["mp4"] = "video/mp4",
            ["pkpass"] = "application/vnd.apple.pkpass",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension) => extension != null && Types.TryGetValue(extension, out var type) ? type : null;
    }
}
