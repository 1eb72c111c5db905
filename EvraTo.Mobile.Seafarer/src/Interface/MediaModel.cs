/*
 * Holds one media file's name, path, extension, raw bytes and ImageSource, plus a flag for whether
 * it came from Scanbot.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Interface
{
    public class MediaModel
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public byte[] ImageBytes { get; set; }
        public ImageSource FileSource { get; set; }

        /// <summary>
        /// IsFromScanbot reads false until a caller sets it.
        /// </summary>
        private bool _isFromScanbot = false;
        public bool IsFromScanbot
        {
            get => _isFromScanbot;
            set => _isFromScanbot = value;
        }

        public string FileExtension { get; set; }
    }
}
