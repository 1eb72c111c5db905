using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// Colours the crew member's shown status: red when unavailable, green otherwise (onboard,
    /// onshore...).
    /// </summary>
    public class CurrentStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = System.Convert.ToString(value).Trim().ToLower();
            return status == "unavailable" ? Color.FromHex("#de1b09") : Color.FromHex("#00a99d");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
