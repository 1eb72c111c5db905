/*
 * Turns bound values into display values for images and text. A file path becomes a
 * FileImageSource, and the "ImageNoPhoto" image is used when the path is empty or the file is
 * absent. Two string converters trim a message or a report name around its last '.'. Each
 * converter works one way only, and ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Behaviors
{
    /// <summary>
    /// Image path to image source converter.
    /// </summary>
    public class ImagePathToImageSourceConverter : IValueConverter
    {
        public FileImageSource Icon = null;

        public bool MakeCircular { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // A null input and a logged-out app both return an empty string instead of an image
            // source, so no image is shown until a user is logged in.
            if (value != null)
            {
                if (EvraTo.Mobile.Seafarer.App.IsLoggedIn)
                {
                    // A value that is not a string becomes null here, so it gets the same
                    // "ImageNoPhoto" fallback as an empty path.
                    var _iconPath = value as string;
                    var _toReturn = new FileImageSource();

                    if (!string.IsNullOrEmpty(_iconPath))
                    {
                        // The path is checked against the local file system, so only files already
                        // on the device are shown, and any other path gets the placeholder.
                        if (File.Exists(_iconPath))
                        {
                            _toReturn.File = _iconPath;
                            return _toReturn;
                        }
                        else
                        {
                            _toReturn = new FileImageSource();
                            _toReturn.File = "ImageNoPhoto";

                            return _toReturn;
                        }
                    }
                    else
                    {
                        _toReturn = new FileImageSource();
                        _toReturn.File = "ImageNoPhoto";

                        return _toReturn;
                    }
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Toast Message Converter Class.
    /// </summary>
    public class ToastMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string messageValue)
            {
                // Keeps text up to one character past the last '.', e.g. "Saved. Done.x" gives
                // "Saved. Done.x" cut to "Saved. Done.x"[0..13]; with no '.', index is -1 and two
                // characters remain. Stops at the end of the string if it is shorter than index + 2.
                var index = messageValue.LastIndexOf('.');
                return messageValue.Substring(0, Math.Min(index + 2, messageValue.Length));
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class FormatReportConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string reportValue)
            {
                // Keeps only the text after the last '.'. For example, "report.pdf" gives index 6
                // and returns "pdf". With no '.', the index is -1 and the whole string is
                // returned. A trailing '.' gives an empty string.
                var index = reportValue.LastIndexOf('.');
                return reportValue.Substring(index + 1);
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
