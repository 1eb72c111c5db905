namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// What CameraView reports when a photo is taken (Success, with the image and where it was
    /// saved) or the capture is cancelled (the default: Success false, no image).
    /// </summary>
    public class PhotoResultEventArgs
    {
        public PhotoResultEventArgs()
        {
        }

        public PhotoResultEventArgs(byte[] image, string fileName, string filePath, int width, int height)
        {
            Success = true;
            Image = image;
            FileName = fileName;
            FilePath = filePath;
            Width = width;
            Height = height;
        }

        public bool Success { get; }

        public byte[] Image { get; }

        public string FileName { get; }

        public string FilePath { get; }

        public int Width { get; }

        public int Height { get; }
    }
}
