using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// Shows a task type key as words: "UploadDocument" gives "Upload Document"; keys that already
    /// have spaces are only trimmed.
    /// </summary>
    public class TaskTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = System.Convert.ToString(value).Trim();
            return key.Contains(" ") ? key : Regex.Replace(key, "(?<=[a-z])(?=[A-Z])", " ");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
