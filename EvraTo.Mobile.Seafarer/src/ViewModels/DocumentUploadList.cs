/*
 * Holds a bindable item for one document in an upload list, and a JPEG converter for Telerik's PDF
 * export. Each item property except IsFromScanbot raises change notification through SetProperty.
 * The converter re-encodes JPEG, BMP, PNG or GIF input to JPEG with SkiaSharp at the requested
 * quality, and it declines any other format.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.IO;
using System.Linq;
using Telerik.Windows.Documents.Extensibility;
using System.IO;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export;
using SkiaSharp;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class DocumentUploadList:BindableBase
    {
        string _documentName;
        string _filePath;
        byte[] _imageBytes;
        ImageSource _docImageSource;
        ImageSource _filemageSource;
        bool _isFromScanbot = false;
        public string DocumentName
        {
            get
            {
                return _documentName;
            }

            set
            {
                SetProperty(ref _documentName, value);
            }
        }

        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                SetProperty(ref _filePath, value);
            }
        }

        public byte[] ImageBytes
        {
            get
            {
                return _imageBytes;
            }
            set
            {
                SetProperty(ref _imageBytes, value);
            }

        }

        public ImageSource DocImageSource
        {
            get
            {
                return _docImageSource;
            }
            set
            {
                SetProperty(ref _docImageSource, value);
            }
        }

        public ImageSource FileImageSource
        {
            get
            {
                return _filemageSource;
            }
            set
            {
                SetProperty(ref _filemageSource, value);
            }
        }
        public DelegateCommand<DocumentUploadList> _deleteImage;
        public DelegateCommand<DocumentUploadList> DeleteImage
        {
            get
            {
                return _deleteImage;
            }

            set
            {
                SetProperty(ref _deleteImage, value);
            }
        }

        /// <summary>
        /// The setter writes the field directly, so bound views are not notified when this flag
        /// changes.
        /// </summary>
        public bool IsFromScanbot
        {

            get
            {
                return _isFromScanbot;
            }
            set
            {
                _isFromScanbot = value;
            }
        }

        string _filename;
        /// <summary>
        /// The getter takes the name from FilePath: a path ending in scans/passport.pdf yields
        /// passport.pdf, and a null FilePath yields null.
        /// </summary>
        public string FileName
        {
            get
            {
                return System.IO.Path.GetFileName(FilePath);
            }
            set
            {
                SetProperty(ref _filename, value);
            }
        }
    }
    class CustomJpegImageConverter : JpegImageConverterBase
    {
        /// <summary>
        /// This returns true with JPEG bytes when the input format is recognised and listed, and
        /// false with null otherwise.
        /// </summary>
        public override bool TryConvertToJpegImageData(byte[] imageData, ImageQuality imageQuality, out byte[] jpegImageData)
        {            
            string[] configurationArray = new string[4];
            configurationArray[0] = "jpeg";
            configurationArray[1] = "bmp";
            configurationArray[2] = "png";
            configurationArray[3] = "gif";                      
            string imageType;            
            // The detected format name is lowercased before the lookup, so a detected "PNG" still
            // matches "png".
            if (this.TryGetImageFormat(imageData, out imageType) && configurationArray.Contains<string>(imageType.ToLower()))
            {
                // The SKImage is disposed after encoding, and the encoded bytes are copied out
                // into a plain array first.
                using (var image = SKImage.FromEncodedData(imageData))
                {
                    // The ImageQuality enum value is passed straight through as the encoder's
                    // quality number.
                    var data = image.Encode(SKEncodedImageFormat.Jpeg, (int)imageQuality);
                    jpegImageData = data.ToArray();
                }

                return true;
            }
            else
            {
                // An out parameter must be assigned on every path, so the refusal path sets it to
                // null.
                jpegImageData = null;
                return false;
            }

        }
    }
}
