/*
 * Maps a safety observation type to a color: "unsafe act", "unsafe condition" and "positive
 * observation" each get a fixed hex color. Matching ignores case but does not trim, and any other
 * text or null gives Color.White. The value must be a string, since the direct cast throws
 * otherwise. ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Event.Converters
{
    public class SafetyObservationTypeToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color hexColor = Color.White;
            if (value != null)
            {
                string type = (string)value;
                if ("unsafe act".Equals(type.ToLower()))
                {
                    hexColor = Color.FromHex("#FF451A");
                }
                else if ("unsafe condition".Equals(type.ToLower()))
                {
                    hexColor = Color.FromHex("#FF9F1D");
                }
                else if ("positive observation".Equals(type.ToLower()))
                {
                    hexColor = Color.FromHex("#68DA6A");
                }
            }
            return hexColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
