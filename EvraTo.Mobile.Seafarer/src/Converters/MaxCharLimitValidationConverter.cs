using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// True when the character count is over the limit given as the parameter (e.g. 255).
    /// </summary>
    public class MaxCharLimitValidationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return int.TryParse(System.Convert.ToString(value), out var count)
                && int.TryParse(System.Convert.ToString(parameter), out var limit)
                && count > limit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
