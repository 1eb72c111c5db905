// Stand-in for Telerik's PDF format provider (Telerik.Windows.Documents.Fixed.FormatProviders.Pdf): the work is
// handed to PdfSharpCore, which writes each page with its images and reads the pages of an existing PDF.
using System;
using System.IO;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using Telerik.Windows.Documents.Extensibility;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import;
using Telerik.Windows.Documents.Fixed.Model;
using Size = Telerik.Documents.Primitives.Size;

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf
{
    public class PdfFormatProvider
    {
        /// <summary>PDF points (1/72 inch) per DIP (1/96 inch).</summary>
        private const double PointsPerDip = 72d / 96d;

        public PdfExportSettings ExportSettings { get; set; } = new PdfExportSettings();

        public PdfImportSettings ImportSettings { get; set; } = new PdfImportSettings();

        /// <summary>
        /// Writes the document as PDF. A document without pages gives no bytes, as PdfSharpCore cannot write one.
        /// </summary>
        public byte[] Export(RadFixedDocument document)
        {
            if (document.Pages.Count == 0)
            {
                return new byte[0];
            }
            if (ImageSource.ImageSourceImpl == null)
            {
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            }
            var quality = (int)ExportSettings.ImageQuality;
            var imageCount = 0;
            using (var pdf = new PdfDocument())
            {
                foreach (var page in document.Pages)
                {
                    var pdfPage = pdf.AddPage();
                    pdfPage.Width = XUnit.FromPoint(page.Size.Width * PointsPerDip);
                    pdfPage.Height = XUnit.FromPoint(page.Size.Height * PointsPerDip);
                    using (var graphics = XGraphics.FromPdfPage(pdfPage))
                    {
                        foreach (var image in page.Images)
                        {
                            var data = ToJpeg(image.Data, ExportSettings.ImageQuality);
                            // PdfSharpCore keeps one copy of each image name in a document, so every image gets its own.
                            var name = "image" + imageCount++;
                            using (var xImage = XImage.FromImageSource(ImageSource.FromStream(name, () => new MemoryStream(data), quality)))
                            {
                                graphics.DrawImage(xImage, image.X * PointsPerDip, image.Y * PointsPerDip, image.Width * PointsPerDip, image.Height * PointsPerDip);
                            }
                        }
                    }
                }
                using (var output = new MemoryStream())
                {
                    pdf.Save(output, false);
                    return output.ToArray();
                }
            }
        }

        /// <summary>Reads the pages of a PDF; a failure is reported through ImportSettings before it is thrown.</summary>
        public RadFixedDocument Import(Stream input)
        {
            try
            {
                var document = new RadFixedDocument();
                using (var pdf = PdfReader.Open(input, PdfDocumentOpenMode.Import))
                {
                    foreach (var pdfPage in pdf.Pages)
                    {
                        document.Pages.AddPage().Size = new Size(pdfPage.Width.Point / PointsPerDip, pdfPage.Height.Point / PointsPerDip);
                    }
                }
                return document;
            }
            catch (Exception ex)
            {
                ImportSettings.OnDocumentUnhandledException(this, new DocumentUnhandledExceptionEventArgs(ex));
                throw;
            }
        }

        /// <summary>The image as JPEG through the registered converter; when there is none or it declines, the image as it is.</summary>
        private static byte[] ToJpeg(byte[] imageData, ImageQuality imageQuality)
        {
            var converter = FixedExtensibilityManager.JpegImageConverter;
            return converter != null && converter.TryConvertToJpegImageData(imageData, imageQuality, out var jpegImageData) ? jpegImageData : imageData;
        }
    }
}

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export
{
    /// <summary>Each value is the JPEG quality (0-100) the images are written with.</summary>
    public enum ImageQuality
    {
        Low = 50,
        Medium = 75
    }

    public class PdfExportSettings
    {
        public bool IsEncrypted { get; set; }

        public ImageQuality ImageQuality { get; set; } = ImageQuality.Medium;
    }
}

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import
{
    public class PdfImportSettings
    {
        public event EventHandler<DocumentUnhandledExceptionEventArgs> DocumentUnhandledException;

        internal void OnDocumentUnhandledException(object sender, DocumentUnhandledExceptionEventArgs e)
        {
            DocumentUnhandledException?.Invoke(sender, e);
        }
    }

    public class DocumentUnhandledExceptionEventArgs : EventArgs
    {
        public DocumentUnhandledExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public class PasswordNeededEventArgs : EventArgs
    {
        public string Password { get; set; }
    }
}
