using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// Shows a view only when its value is there: false for null or blank text, true otherwise.
    /// </summary>
    public class NullValueToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text ? !string.IsNullOrWhiteSpace(text) : value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
