// Stand-in for Android.Hardware.Camera of Mono.Android: the stand-in device has no camera, so opening one
// fails as it does on Android when no camera can be reached.
using System;
using System.Collections.Generic;

namespace Android.Hardware
{
    [Obsolete("deprecated")]
    public class Camera : Java.Lang.Object
    {
        private Parameters _parameters = new Parameters();

        private Camera()
        {
        }

        public static Camera Open() => throw new InvalidOperationException("Fail to connect to camera service");

        public Parameters GetParameters() => _parameters;

        public void SetParameters(Parameters parameters) => _parameters = parameters;

        public void SetPreviewTexture(Android.Graphics.SurfaceTexture surface)
        {
        }

        public void SetDisplayOrientation(int degrees)
        {
        }

        public void StartPreview()
        {
        }

        public void StopPreview()
        {
        }

        public void Release()
        {
        }

        public class Parameters : Java.Lang.Object
        {
            public static readonly string FocusModeContinuousPicture = "continuous-picture";

            public string FlashMode { get; set; }

            public string FocusMode { get; set; }

            public Size PreviewSize { get; private set; }

            /// <summary>
            /// Starts empty and nothing fills it in this stub, whereas Android lists the sizes the
            /// opened camera supports.
            /// </summary>
            public IList<Size> SupportedPreviewSizes { get; } = new List<Size>();

            public void SetPreviewSize(int width, int height) => PreviewSize = new Size(width, height);
        }

        public class Size : Java.Lang.Object
        {
            public Size(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }
        }
    }
}
