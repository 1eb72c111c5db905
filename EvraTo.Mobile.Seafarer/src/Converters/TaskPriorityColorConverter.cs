/*
 * Maps a task priority value to a Color: "high", "medium", "low" and "travel" each get a fixed hex
 * color, matched after lower-casing but without trimming. Any other text, such as " high" with a
 * leading space, gives #e5e5e5, and a null value gives Color.White.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    public class TaskPriorityColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color hexColor = Color.White;
            if (value != null)
            {
                string priority = value.ToString().ToLower();
                switch (priority)
                {
                    case "high":
                        hexColor = Color.FromHex("#de1b09");
                        break;
                    case "medium":
                        hexColor = Color.FromHex("#f5a623");
                        break;
                    case "low":
                        hexColor = Color.FromHex("#00a99d");
                        break;
                    case "travel":
                        hexColor = Color.FromHex("#bdbeba");
                        break;
                    default:
                        hexColor = Color.FromHex("#e5e5e5");
                        break;
                }
            }
            return hexColor;
        }

        /// <summary>
        /// Returns null, because the mapping only runs from priority text to color.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
