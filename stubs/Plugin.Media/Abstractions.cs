// Stand-in for Plugin.Media.Abstractions: the camera interface, its options and the photo it returns.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();

        /// <summary>Takes a photo; null when the user cancels.</summary>
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public class StoreCameraMediaOptions
    {
    }

    public class MediaFile
    {
        private readonly Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        /// <summary>Opens a new stream over the photo.</summary>
        public Stream GetStream()
        {
            return _streamGetter();
        }
    }
}
