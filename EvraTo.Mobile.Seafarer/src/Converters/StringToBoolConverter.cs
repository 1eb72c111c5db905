using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// True when the value has text to show: false for null, empty or blank.
    /// </summary>
    public class StringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(System.Convert.ToString(value, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
