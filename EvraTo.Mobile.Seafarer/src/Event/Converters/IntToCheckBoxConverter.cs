using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Event.Converters
{
    /// <summary>
    /// Shows a 0/1 flag in a check box: any non-zero number is checked; checked goes back as 1,
    /// unchecked as 0.
    /// </summary>
    public class IntToCheckBoxConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return int.TryParse(System.Convert.ToString(value), out var number) && number != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isChecked && isChecked ? 1 : 0;
        }
    }
}
