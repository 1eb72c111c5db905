// Stand-in for Plugin.Media's entry point: CrossMedia.Current, settable, by default a device without a camera.
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        /// <summary>The media implementation; launchers and tests may replace it.</summary>
        public static IMedia Current { get; set; } = new NoCameraMedia();

        /// <summary>A device with no camera: taking a photo is not supported.</summary>
        private class NoCameraMedia : IMedia
        {
            public bool IsCameraAvailable => false;

            public bool IsTakePhotoSupported => false;

            public Task<bool> Initialize()
            {
                return Task.FromResult(true);
            }

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                throw new NotSupportedException("No camera available.");
            }
        }
    }
}
