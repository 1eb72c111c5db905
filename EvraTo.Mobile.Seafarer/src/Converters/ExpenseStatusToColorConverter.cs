using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// Colours an expense's status badge from its short status code: green when approved or paid
    /// (A, P), red when it needs the user (CR correction required, RJ rejected), grey for a draft
    /// (D) and amber while it is with the office (S, IP, V, SP). A brush is given to brush
    /// properties such as an ellipse's Fill.
    /// </summary>
    public class ExpenseStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color;
            switch (System.Convert.ToString(value).Trim().ToUpper())
            {
                case "A":
                case "P":
                    color = Color.FromHex("#00a99d");
                    break;
                case "CR":
                case "RJ":
                    color = Color.FromHex("#de1b09");
                    break;
                case "D":
                    color = Color.FromHex("#bdbeba");
                    break;
                default:
                    color = Color.FromHex("#f5a623");
                    break;
            }
            return targetType == typeof(Brush) ? new SolidColorBrush(color) : (object)color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
