using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// Bold for a flag kept as text that reads "true" (an active card), plain otherwise.
    /// </summary>
    public class StringToFontConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return bool.TryParse(System.Convert.ToString(value)?.Trim(), out var flag) && flag
                ? FontAttributes.Bold
                : FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
