using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// Shows a flag as text: TrueText for true (e.g. the "Manager" badge), FalseText otherwise.
    /// </summary>
    public class BooleanToStringConverter : IValueConverter
    {
        public string TrueText { get; set; }

        public string FalseText { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag ? TrueText : FalseText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueText);
        }
    }
}
