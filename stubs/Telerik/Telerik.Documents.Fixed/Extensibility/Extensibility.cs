// Stand-in for Telerik's extensibility points (Telerik.Windows.Documents.Extensibility): the JPEG converter the PDF
// export hands each image to.
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export;

namespace Telerik.Windows.Documents.Extensibility
{
    public static class FixedExtensibilityManager
    {
        public static JpegImageConverterBase JpegImageConverter { get; set; }
    }

    public abstract class JpegImageConverterBase
    {
        public abstract bool TryConvertToJpegImageData(byte[] imageData, ImageQuality imageQuality, out byte[] jpegImageData);

        /// <summary>Names the format of the image data from its leading bytes ("jpeg", "png", "gif", "bmp", ...).</summary>
        protected bool TryGetImageFormat(byte[] imageData, out string imageFormat)
        {
            imageFormat = SixLabors.ImageSharp.Image.DetectFormat(imageData)?.Name.ToLowerInvariant();
            return imageFormat != null;
        }
    }
}
