using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// Reads a flag kept as text ("true"/"false", any case) as a bool; anything else is false.
    /// </summary>
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return bool.TryParse(System.Convert.ToString(value)?.Trim(), out var flag) && flag;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value).ToLower();
        }
    }
}
